namespace Alsanor.Lambda.Control.Monad
{
	/// <summary>
	/// The result of an Either: a right (expected) or a left (alternative) value.
	/// </summary>
	public struct EitherPair<R, L>
	{
		public readonly bool IsRight;
		public readonly R Right;
		public readonly L Left;

		public EitherPair(R right)
		{
			IsRight = true;
			Right = right;
			Left = default(L);
		}

		public EitherPair(L left)
		{
			IsRight = false;
			Right = default(R);
			Left = left;
		}
	}
}
