/*
 * Decides whether to open the episode gate for its tutorials and, if so, dispatches
 * ShowEpisodeGateSignal. It never fails, so the surrounding sequence goes on either way.
 */
using Alsanor.HiddenGame.Model.Tutorial;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Controller.Tutorial
{
	public class CheckToShowTutorialEpisodeGateCommand : strange.extensions.command.impl.Command
	{
		[Inject]
		public ShowEpisodeGateSignal ShowEpisodeGateSignal { get; set; }

        [Inject]
        public TutorialConfigManager TutorialConfigManager { get; set; }

		[Inject]
		public IEpisodeManager EpisodeManager { get; set; }

		[Inject]
		public HiddenGame.Model.Player.Progress.Player Player { get; set; }

        [Inject]
        public ITimeService TimeService { get; set; }

		public override void Execute()
		{
			bool episodeFinished = Player.CurrentEpisode.Progress.IsFinished;
			bool nextEpisodeUnlocked = EpisodeManager.NextEpisodeUnlocked(Player.CurrentEpisode.Id);
			// Either gate tutorial being open is enough; with both closed, no gate is shown from
			// here.
			bool episodeGateTutorialsActive = TutorialConfigManager.HasOpenStep(TutorialStep.EpisodeGateFreeGift)
                || TutorialConfigManager.HasOpenStep(TutorialStep.EpisodeGateSkip);

            // All four conditions must hold, including the time service reporting IsValid.
            if (episodeFinished
                && !nextEpisodeUnlocked
                && episodeGateTutorialsActive
                && TimeService.IsValid)
            {
                ShowEpisodeGateSignal.Dispatch();
            }
		}
	}
}
