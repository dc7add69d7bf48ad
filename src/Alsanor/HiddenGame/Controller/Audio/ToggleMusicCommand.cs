/*
 * Turns the "Music" playlist on or off in MasterAudio from the injected Status, where true means
 * music on. It then stores the inverse as GameSettings.MuteMusic and saves settings on every call,
 * even when nothing changed.
 */
using Alsanor.HiddenGame.Model.Player;
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Service.Configuration;
using DarkTonic.MasterAudio;

namespace Alsanor.HiddenGame.Controller.Audio
{
	public class ToggleMusicCommand : Command
	{
		public ToggleMusicCommand ()
		{
		}

		[Inject]
		public bool Status{ get; set; }

		[Inject]
		public GameSettings GameSettings{ get; set; }

		[Inject]
		public SaveSettingsSignal SaveSettingsSignal{ get; set; }
		[Inject]
		public PlayEpisodeMapMusicSignal PlayEpisodeMapMusicSignal { get; set; }

		public override void Execute()
		{
			var muteMusic = !Status;
			if (muteMusic) 
			{
				MasterAudio.MutePlaylist ("Music");
			}
			else
			{
				PlaylistController pc = PlaylistController.InstanceByName ("Music");
				// If the playlist's active source is not playing, the episode map music is started
				// before unmuting, so unmuting does not leave silence.
				if(!pc.ActiveAudioSource.isPlaying)
				{
					PlayEpisodeMapMusicSignal.Dispatch ();
				}
				MasterAudio.UnmutePlaylist ("Music");
			}

			GameSettings.MuteMusic = muteMusic;
			SaveSettingsSignal.Dispatch ();
		}
	}
}
