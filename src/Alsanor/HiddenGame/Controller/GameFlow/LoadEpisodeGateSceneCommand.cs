/*
 * Loads the episode gate scene non-additively through the base load command. When the command
 * releases, it first dispatches EnableEpisodeGateButtonsSignal and only then runs the base
 * release.
 */
using Alsanor.HiddenGame.Model.UI;

namespace Alsanor.HiddenGame.Controller.GameFlow
{
	public class LoadEpisodeGateSceneCommand : LoadAndRetainUntilContextStartedCommand
	{
		protected override MainView MainView { get { return MainView.EpisodeGateScene; } }
		protected override bool LoadAdditively { get { return false; } }
		[Inject]
		public EnableEpisodeGateButtonsSignal EnableEpisodeGateButtonsSignal { get; set; }

		public override void Release ()
		{
			EnableEpisodeGateButtonsSignal.Dispatch();
			base.Release();
		}
	}
}
