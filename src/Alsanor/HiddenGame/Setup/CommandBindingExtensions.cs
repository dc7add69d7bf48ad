using System;
using System.Collections.Generic;
using strange.extensions.command.api;

namespace Alsanor.HiddenGame.Setup
{
	public static class CommandBindingExtensions
	{
		/// <summary>
		/// Appends the commands that another binder runs for TSignal, as they are bound at this
		/// moment, so a local sequence can continue with a sequence of the root context.
		/// </summary>
		public static ICommandBinding ToSequence<TSignal>(this ICommandBinding binding, ICommandBinder source)
		{
			ICommandBinding sourceBinding = source.GetBinding<TSignal>();
			if (sourceBinding != null)
			{
				foreach (object command in (object[])sourceBinding.value)
				{
					binding.To(command);
				}
			}
			return binding;
		}

		public static ICommandBinding ToCommands(this ICommandBinding binding, IEnumerable<Type> commands)
		{
			foreach (Type command in commands)
			{
				binding.To(command);
			}
			return binding;
		}
	}
}
