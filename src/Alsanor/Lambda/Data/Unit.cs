using System;

namespace Alsanor.Lambda.Data
{
	public struct Unit : IEquatable<Unit>
	{
		public static readonly Unit Default = new Unit();

		// Runs action and returns the unit value, so an Action can stand where a Func is needed.
		public static Unit Return(Action action)
		{
			action();
			return Default;
		}

		public bool Equals(Unit other)
		{
			return true;
		}

		public override bool Equals(object obj)
		{
			return obj is Unit;
		}

		public override int GetHashCode()
		{
			return 0;
		}

		public override string ToString()
		{
			return "()";
		}
	}
}
