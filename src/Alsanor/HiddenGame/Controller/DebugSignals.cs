/*
 * Declares debug signals: three take a string, one takes a string and an int, and one takes the
 * ITask to act on.
 */
using Alsanor.HiddenGame.Model.Player.Setting;

using strange.extensions.signal.impl;

namespace Alsanor.HiddenGame.Controller
{
	public class ResetPlayerSignal : Signal<string>
	{
	}
	
	public class ResetEpisodeProgressSignal : Signal<string>
	{
	}
	
	public class DebugUnlockTaskSignal : Signal<string>
	{
	}

	public class AddMasteryToSceneProgressSignal : Signal<string, int>
	{
	}
	
	public class DebugCompleteTaskSignal : Signal<ITask>
	{
	}
}
