/*
 * Typed conversion from a JSON-side value to a target value.
 */
using System.Runtime.CompilerServices;

namespace Alsanor.LitJSON
{
	public delegate TValue ImporterFunc<TJson, TValue>(TJson input);
}
