/*
 * Dispatches, without arguments, the signal of type S taken from the injection binder.
 */
namespace Alsanor.HiddenGame.Controller.Common
{
	using strange.extensions.command.impl;
	using strange.extensions.signal.impl;

	public class DispatchSignalCommand<S> : Command where S : Signal {
		public override void Execute() {
			var signal = injectionBinder.GetInstance<S>();
			if (signal != null) {
				signal.Dispatch();
			}
		}
	}
}
