/*
 * Decides whether the free-gift step of the episode-gate tutorial should show. On top of the base
 * check, the player must be in the episode at TUTORIAL_FREE_GATE_EPISODE_INDEX and the next
 * episode's unlock must cost something.
 */
using System.Linq;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Tutorial;
using Alsanor.HiddenGame.Service.Configuration;
using UnityEngine;
using Alsanor.HiddenGame.Constants;



namespace Alsanor.HiddenGame.Controller.Tutorial
{
    public class CheckEpisodeGateFreeGiftTutorialCommand : BaseCheckRetainedTutorialCommand<TryDoEpisodeGateFreeGiftTutorialSignal>
    {
        [Inject]
        public IEpisodeManager IEpisodeManager { get; set; }

        [Inject]
        public EpisodeGateConfigManager EpisodeGateConfigManager { set; get; }

        protected override TutorialStep TutorialStep
        {
            get { return TutorialStep.EpisodeGateFreeGift; }
        }

        protected override bool ShouldShowTutorial
        {
            get
            {
                // Negative costs clamp to zero, so -5 and 0 both suppress the step. The cost is
                // looked up even when the base check fails.
                int price = Mathf.Max(0, EpisodeGateConfigManager.GetNextEpisodeUnlockCost(Player.CurrentEpisode.Id));
                return base.ShouldShowTutorial
                    && Player.CurrentEpisodeId == EpisodeManager.AllEpisodes[GameConstants.TUTORIAL_FREE_GATE_EPISODE_INDEX]
                    && price > 0;
            }
        }

    }
}
