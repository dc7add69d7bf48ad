/*
 * Declares empty signal types: nine subclasses of DoTutorialStepSignal, one per tutorial step, and
 * a plain Signal for a forced update. None has members or payload, so each one differs from the
 * others only by its type, which is how injection and listeners tell them apart.
 */
using strange.extensions.signal.impl;

namespace Alsanor.HiddenGame.Controller
{
	public class DoHOItemTutorialSignal : DoTutorialStepSignal
	{
	}

	public class DoTaskCompleteTutorialSignal : DoTutorialStepSignal
	{
	}

	public class DoEndRoundTutorialSignal : DoTutorialStepSignal
	{
	}

	public class DoBadgeTaskTutorialSignal : DoTutorialStepSignal
	{
	}

	public class DoTimerTaskStartTutorialSignal : DoTutorialStepSignal
	{
	}

	public class DoTimerTaskSkipTutorialSignal : DoTutorialStepSignal
	{
	}

	public class DoEpisodeGateFreeGiftTutorialSignal : DoTutorialStepSignal
	{
	}

	public class DoEpisodeGateSkipTutorialSignal : DoTutorialStepSignal
	{
	}

	public class DoGameLoopTutorialSignal : DoTutorialStepSignal
	{		
	}

	public class ShowForceUpdateSignal : Signal
	{		
	}
}
