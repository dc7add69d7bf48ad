/*
 * Tutorial signals. Try-do and show carry a TutorialStep, and step-performed has no payload. The
 * episode-gate free-gift variant subclasses try-do, which makes it a distinct type that can be
 * bound on its own.
 */
using Alsanor.HiddenGame.Model.Tutorial;

using strange.extensions.signal.impl;

namespace Alsanor.HiddenGame.Controller
{
	
	public class TryDoTutorialStepSignal : Signal<TutorialStep>
	{
	}

	public class TryDoEpisodeGateFreeGiftTutorialSignal : TryDoTutorialStepSignal
	{
	}
	
	public class TutorialStepPerformedSignal : Signal
	{
	}
	
	public class ShowTutorialStepSignal : Signal<TutorialStep>
	{
	}
}
