/*
 * Extends IPromise with two ways to run it: on the same thread or asynchronously.
 */
namespace Promises
{
	public interface IDeferred : IPromise
	{
		void RunOnSameThread();

		void RunAsync();
	}
}
