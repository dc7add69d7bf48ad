/*
 * A deferred computation: calling the delegate produces a T.
 */
namespace Alsanor.Lambda.Control.Concurrent {
    public delegate T Async<T> ();
}
