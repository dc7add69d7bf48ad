using strange.extensions.signal.impl;

namespace Alsanor.HiddenGame.Controller
{
	/// <summary>
	/// Base of the signals that run one tutorial step each.
	/// </summary>
	public class DoTutorialStepSignal : Signal
	{
	}
}
