/*
 * Internal untyped conversion of an input object into another object.
 */
using System.Runtime.CompilerServices;

namespace Alsanor.LitJSON
{
	internal delegate object ImporterFunc (object input);
}
