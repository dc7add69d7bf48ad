/*
 * Analytics entry point: InjectModels supplies the player, settings, episode manager and config
 * service. The Track methods report scenes, episodes, tasks, timer skips, funnel steps and
 * purchases.
 */
using System.Collections.Generic;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Service
{
    public interface ITrackingService
    {
        int LastFunnelStep { get; }

        void InjectModels(Player player, GameSettings settings, IEpisodeManager episodeManager, IConfigService configService);

        void TrackSceneStart(GameState gameState);
        void TrackSceneEnd(HOGameModel gameModel, Alsanor.Tracking.RoundTracker.RoundOutcome outcome);

        void TrackEpisodeStart();
        void TrackEpisodeComplete(IEnumerable<string> completeSceneIds);

        void TrackTaskCompleted(ITask task, GameState gameState);
        void TrackTimerTaskTimeSkipped(ITimedTask task, int skipCost);

        int TrackFunnel(FunnelStep step);

        void TrackInGamePurchase(PlayerItem playerItem, int price, int amount);
        /// <summary>
        /// Builds a string-to-string map of payment details for a shop entry instead of sending an
        /// event.
        /// </summary>
        Dictionary<string, string> GetPaymentTrackingData(Configuration.ShopEntry shopItem);

        /// <summary>
        /// A free-form event made of a type name and any number of values.
        /// </summary>
        void TrackEvent(string eventType, params object[] eventValues);
    }
}
