/*
 * A deferred optional value: invoking it yields an OptionResult of T.
 */
namespace Alsanor.Lambda.Control.Monad
{
	public delegate OptionResult<T> Option<T>();
}
