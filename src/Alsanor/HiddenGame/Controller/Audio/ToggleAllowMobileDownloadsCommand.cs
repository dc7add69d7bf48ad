/*
 * Strange command that copies the injected Status into GameSettings.AllowMobileDownloads and
 * dispatches SaveSettingsSignal, skipping both when the stored value already matches.
 */
using Alsanor.HiddenGame.Model.Player;
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Controller.Audio
{
	public class ToggleAllowMobileDownloadsCommand : Command
	{
		public ToggleAllowMobileDownloadsCommand ()
		{
		}

		/// <summary>
		/// Status is the payload of the triggering signal: true allows mobile downloads and false
		/// forbids them.
		/// </summary>
		[Inject]
		public bool Status{ get; set; }

		[Inject]
		public GameSettings GameSettings{ get; set; }

		[Inject]
		public SaveSettingsSignal SaveSettingsSignal{ get; set; }


		public override void Execute()
		{
			if (GameSettings.AllowMobileDownloads != Status) {
				GameSettings.AllowMobileDownloads = Status;

				SaveSettingsSignal.Dispatch ();
			}
		}
	}
}
