/*
 * Sets GameSettings.DebugUnlocked from the injected Status flag and dispatches SaveSettingsSignal,
 * but only when the stored flag differs from Status.
 */
using Alsanor.HiddenGame.Model.Player;
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Controller.Audio
{
	public class ToggleDebugMenuCommand : Command
	{
		public ToggleDebugMenuCommand ()
		{
		}

		[Inject]
		public bool Status{ get; set; }

		[Inject]
		public GameSettings GameSettings{ get; set; }

		[Inject]
		public SaveSettingsSignal SaveSettingsSignal{ get; set; }
		[Inject]
		public TutorialConfigManager TutorialConfigManager{ get; set; }
		[Inject]
		public SaveCurrentPlayerSignal SaveCurrentPlayerSignal{ get; set;}


		public override void Execute()
		{
			// If the flag already matches, the command returns without saving, so repeated
			// dispatches with the same value write no settings.
			if (GameSettings.DebugUnlocked != Status) {
				GameSettings.DebugUnlocked = Status;

				SaveSettingsSignal.Dispatch ();
			}
		}
	}
}
