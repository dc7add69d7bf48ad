/*
 * A deferred side effect: the delegate runs only when invoked, and returns a T.
 */
namespace Alsanor.Lambda.System
{
	public delegate T IO<T>();
}
