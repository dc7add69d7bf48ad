/*
 * Promise contract that has only a single Await method.
 */
namespace Promises
{
	public interface IPromise
	{
		void Await();
	}
}
