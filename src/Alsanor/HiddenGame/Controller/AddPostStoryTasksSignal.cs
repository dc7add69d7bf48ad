/*
 * Declares a Strange signal whose dispatch carries one Episode to its listeners.
 */
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Tutorial;

using strange.extensions.signal.impl;

namespace Alsanor.HiddenGame.Controller
{
	public class AddPostStoryTasksSignal : Signal<Episode>
	{
	}
}
