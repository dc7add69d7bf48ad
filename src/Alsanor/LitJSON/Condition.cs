/*
 * Internal JSON position states: in an array, in an object, a property or a value.
 */
namespace Alsanor.LitJSON
{
	internal enum Condition
	{
		InArray,
		InObject,
		NotAProperty,
		Property,
		Value
	}
}
