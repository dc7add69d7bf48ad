/*
 * Reports the episode-gate free-gift step as performed and records a funnel event for it.
 */
using Alsanor.HiddenGame.Constants;

namespace Alsanor.HiddenGame.Controller.Tutorial
{
    public class TriggerEpisodeGateFreeGiftTutorialCompletedCommand : TriggerTutorialStepPerformedCommand
    {
        [Inject]
        public TrackFunnelSignal TrackFunnelSignal { get; set; }

        protected override HiddenGame.Model.Tutorial.TutorialStep TutorialType 
        { 
            get { return HiddenGame.Model.Tutorial.TutorialStep.EpisodeGateFreeGift; } 
        }

        public override void Execute()
        {
            // Tracking runs before the base open-step check, so the event is sent even when the
            // step is already closed.
            TrackFunnelSignal.Dispatch(FunnelType.episodegate_gift_cash.ToString(), false);
            base.Execute();
        }
    }
}
