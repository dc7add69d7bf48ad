// Stand-in for the DesignByContract library's Check class (not its code): each check throws when its condition
// is false.
using System;

namespace DesignByContract
{
	public class DesignByContractException : Exception
	{
		public DesignByContractException(string message) : base(message)
		{
		}
	}

	public class PreconditionException : DesignByContractException
	{
		public PreconditionException(string message) : base(message)
		{
		}
	}

	public class PostconditionException : DesignByContractException
	{
		public PostconditionException(string message) : base(message)
		{
		}
	}

	public class InvariantException : DesignByContractException
	{
		public InvariantException(string message) : base(message)
		{
		}
	}

	public class AssertionException : DesignByContractException
	{
		public AssertionException(string message) : base(message)
		{
		}
	}

	public static class Check
	{
		public static void Require(bool assertion, string message = "Precondition failed.")
		{
			if (!assertion)
				throw new PreconditionException(message);
		}

		public static void Ensure(bool assertion, string message = "Postcondition failed.")
		{
			if (!assertion)
				throw new PostconditionException(message);
		}

		public static void Invariant(bool assertion, string message = "Invariant failed.")
		{
			if (!assertion)
				throw new InvariantException(message);
		}

		public static void Assert(bool assertion, string message = "Assertion failed.")
		{
			if (!assertion)
				throw new AssertionException(message);
		}
	}
}
