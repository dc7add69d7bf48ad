/*
 * Two delegates that write an object to a JsonWriter: an untyped internal one and a generic public
 * one.
 */
namespace LitJson
{
	internal delegate void ExporterFunc(object obj, JsonWriter writer);
	public delegate void ExporterFunc<T>(T obj, JsonWriter writer);
}
