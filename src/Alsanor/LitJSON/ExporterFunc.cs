/*
 * Writes an object to a JSON writer, with an untyped internal form and a typed public form.
 */
using System.Runtime.CompilerServices;

namespace Alsanor.LitJSON
{
	internal delegate void ExporterFunc (object obj, JsonWriter writer);
	public delegate void ExporterFunc<T> (T obj, JsonWriter writer);
}
