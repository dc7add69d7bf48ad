/*
 * Two converter delegates: an untyped internal one from object to object, and a generic public one
 * from TJson to TValue.
 */
namespace LitJson
{
	internal delegate object ImporterFunc(object input);
	public delegate TValue ImporterFunc<TJson, TValue>(TJson input);
}
