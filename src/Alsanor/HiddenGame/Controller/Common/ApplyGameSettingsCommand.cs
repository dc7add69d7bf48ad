/*
 * Applies the stored mute settings to the music and sound signals, then enables or disables the
 * debug menu depending on the build.
 */
namespace Alsanor.HiddenGame.Controller.Common
{
	using UnityEngine;
    using Alsanor.HiddenGame.Constants;
	using Alsanor.HiddenGame.Model.Player;

	using strange.extensions.command.impl;

	public class ApplyGameSettingsCommand : Command
	{
		[Inject]
		public GameSettings GameSettings { get; set; }

		[Inject]
		public ToggleMusicSignal ToggleMusicSignal { get; set; }

		[Inject]
		public ToggleSFXJingleSignal ToggleSFXJingleSignal { get; set; }

		[Inject]
		public ToggleDebugMenuSignal ToggleDebugMenuSignal { get; set; }
	
		public override void Execute()
		{
			ToggleMusicSignal.Dispatch(!GameSettings.MuteMusic);
			ToggleSFXJingleSignal.Dispatch(!GameSettings.MuteSFX);
			// The debug menu is on in the editor and in CI or staging builds; in every other build
			// false is dispatched, so it is switched off.
			bool shouldToggleDebugMenu = Application.isEditor || SbsConstants.CI_BUILD || SbsConstants.STAGING_BUILD;
			ToggleDebugMenuSignal.Dispatch(shouldToggleDebugMenu);
		}
	}
}
