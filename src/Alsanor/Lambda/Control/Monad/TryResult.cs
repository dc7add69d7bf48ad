using System;

namespace Alsanor.Lambda.Control.Monad
{
	/// <summary>
	/// The result of a Try: a value, or the exception that prevented it.
	/// </summary>
	public struct TryResult<T>
	{
		public readonly T Value;
		public readonly Exception Exception;

		public TryResult(T value)
		{
			Value = value;
			Exception = null;
		}

		public TryResult(Exception exception)
		{
			Value = default(T);
			Exception = exception;
		}

		public bool IsSuccess
		{
			get { return Exception == null; }
		}
	}
}
