/*
 * Sets the episode-gate free gift to the next episode's unlock cost, clamped at zero; for example,
 * 25 stays 25 and -5 becomes 0.
 */
using UnityEngine;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Controller.Tutorial
{
    public class ShowFreeGiftEpisodeGateCommand : BaseShowFreeGiftCommand
    {
        [Inject]
        public EpisodeGateConfigManager EpisodeGateConfigManager { get; set; }

        protected override int Amount
        {
            get
            {
                return Mathf.Max(0, EpisodeGateConfigManager.GetNextEpisodeUnlockCost(Player.CurrentEpisode.Id));
            }
        }
    }
}
