/*
 * Runs the episode-gate skip tutorial step with the base defaults: it waits for the performed
 * signal, then fails the sequence.
 */
using Alsanor.HiddenGame.Model.Tutorial;
using Alsanor.HiddenGame.Service;

namespace Alsanor.HiddenGame.Controller.Tutorial
{
    public class CheckEpisodeGateSkipTutorialCommand : BaseCheckTutorialCommand<TryDoTutorialStepSignal>
    {
        protected override TutorialStep TutorialStep { get { return TutorialStep.EpisodeGateSkip; } }
    }
}
