/*
 * A deferred attempt: invoking it yields a TryResult of T.
 */
namespace Alsanor.Lambda.Control.Monad
{
	public delegate TryResult<T> Try<T>();
}
