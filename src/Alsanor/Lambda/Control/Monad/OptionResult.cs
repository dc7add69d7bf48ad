namespace Alsanor.Lambda.Control.Monad
{
	/// <summary>
	/// The result of an Option: a value or none.
	/// </summary>
	public struct OptionResult<T>
	{
		public readonly bool HasValue;
		public readonly T Value;

		public OptionResult(T value)
		{
			HasValue = true;
			Value = value;
		}

		public static readonly OptionResult<T> None = new OptionResult<T>();
	}
}
