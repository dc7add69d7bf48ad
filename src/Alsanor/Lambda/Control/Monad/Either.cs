/*
 * A deferred either value: invoking it yields an EitherPair of right and left.
 */
namespace Alsanor.Lambda.Control.Monad
{
	public delegate EitherPair<R, L> Either<R, L>();
}
