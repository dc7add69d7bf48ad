/*
 * Byte-backed states, so each takes one byte. Unfulfilled is 0 and is the default.
 */
namespace Promises
{
	public enum PromiseState : byte
	{
		Unfulfilled,
		Failed,
		Fulfilled
	}
}
