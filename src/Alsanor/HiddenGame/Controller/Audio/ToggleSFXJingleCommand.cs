/*
 * Mutes or unmutes the "SFX" and "Jingle" playlists together from the injected Status, where true
 * means sound on. It then records the inverse as GameSettings.MuteSFX and saves settings on every
 * call.
 */
using Alsanor.HiddenGame.Model.Player;
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Service.Configuration;
using DarkTonic.MasterAudio;

namespace Alsanor.HiddenGame.Controller.Audio
{
	public class ToggleSFXJingleCommand : Command
	{
		public ToggleSFXJingleCommand ()
		{
		}

		[Inject]
		public bool Status{ get; set; }

		[Inject]
		public GameSettings GameSettings{ get; set; }

		[Inject]
		public SaveSettingsSignal SaveSettingsSignal{ get; set; }


		public override void Execute()
		{
			var muteSFX = !Status;
			if (muteSFX) 
			{
				MasterAudio.MutePlaylist ("SFX");
				MasterAudio.MutePlaylist ("Jingle");
			}
			else
			{
				MasterAudio.UnmutePlaylist ("SFX");
				MasterAudio.UnmutePlaylist ("Jingle");
			}
			// The single MuteSFX flag covers both playlists.
			GameSettings.MuteSFX =muteSFX;
			SaveSettingsSignal.Dispatch ();
		}
	}
}
