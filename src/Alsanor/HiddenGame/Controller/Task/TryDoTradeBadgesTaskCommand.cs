/*
 * Trades all of the current episode's unused badges for the task's reward. With at least one badge
 * it retains itself, dispatches ShowJournalSignal with false and starts the trade animation. That
 * animation calls HandleProgressUpdate while it runs and HandleAnimationFinished at its end; the
 * latter completes and saves the task, tracks it, shows a summary popup and releases the command.
 * With no badges it fails, clears the current task and shows a no-badge popup.
 */
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Views.PlayerItemPopup;
using Alsanor.HiddenGame.Controller.GameFlow;



namespace Alsanor.HiddenGame.Controller.Task
{

    public class TryDoTradeBadgesTaskCommand : strange.extensions.command.impl.Command
    {

        [Inject]
        public ITask Task { get; set; }

        [Inject]
        public Player Player { get; set; }

        [Inject]
        public GrantRewardsSignal GrantRewardsSignal { get; set; }

        [Inject]
        public ShowPlayerItemPopupSignal ShowPlayerItemPopupSignal { get; set; }

        [Inject]
        public ShowAvailableBadgesSignal ShowAvailableBadgesSignal { get; set; }

        [Inject]
        public ShowJournalSignal ShowJournalSignal { get; set; }

        [Inject]
        public SaveEpisodeProgressSignal SaveEpisodeProgressSignal { get; set; }

        [Inject]
        public ShowTradeBadgesAnimationSignal ShowTradeBadgesAnimationSignal { get; set; }

        [Inject]
        public UpdateTopBarBadgesSignal UpdateTopBarBadgesSignal { get; set; }

        [Inject]
        public ITrackingService TrackingService { set; get; }

        [Inject]
        public GameState GameState { set; get; }

        /// <summary>
        /// At least one unused badge is needed for a trade to start.
        /// </summary>
        private const int MINIMUM_BADGES = 1;
        /// <summary>
        /// The badge count is read once in Execute; the summary popup uses it even if the progress
        /// changes during the animation.
        /// </summary>
        private int _badgesToUse;

        /// <summary>
        /// This is null when the task is not a TradeBadgesTask. The handlers read TradeItem and
        /// TradeAmount from it, so they rely on the task being one.
        /// </summary>
        private TradeBadgesTask TradeBadgesTask
        {
            get { return Task as TradeBadgesTask; }
        }

        private EpisodeProgress EpisodeProgress
        {
            get { return Player.CurrentEpisode.Progress; }
        }

        public override void Execute()
        {
            _badgesToUse = EpisodeProgress.BadgesToUse;
            if (_badgesToUse >= MINIMUM_BADGES)
            {
                Retain();
                ShowJournalSignal.Dispatch(false);
                ShowTradeBadgesAnimationSignal.Dispatch(_badgesToUse, HandleProgressUpdate, HandleAnimationFinished);
            }
            else
            {
                Fail();
                Player.CurrentTask = null;
                PlayerItemPopupConfig config = PlayerItemPopupConfig.Get(PlayerItem.Badge, PopupMessageType.NoBadgeToTrade, 1);
                ShowPlayerItemPopupSignal.Dispatch(config, HighlightAvailableBadges);
            }
        }

        /// <summary>
        /// Each call grants one TradeAmount of TradeItem, counts one more traded badge and then
        /// refreshes the top bar from BadgesToUse.
        /// </summary>
        private void HandleProgressUpdate()
        {

            System.Collections.Generic.List<Reward> reward = new System.Collections.Generic.List<Reward>();
            reward.Add(new Reward(TradeBadgesTask.TradeItem, TradeBadgesTask.TradeAmount));
            GrantRewardsSignal.Dispatch(reward, false);

            EpisodeProgress.BadgesTraded++;
            UpdateTopBarBadgesSignal.Dispatch(EpisodeProgress.BadgesToUse);
        }

        private void HandleAnimationFinished()
        {
            Task.Progress.Complete(false);
            SaveEpisodeProgressSignal.Dispatch(EpisodeProgress);
            TrackingService.TrackTaskCompleted(Player.CurrentTask, GameState);
            {
                // The total shown is TradeAmount times the starting badge count, for example 10 ×
                // 3 = 30, however many progress updates ran.
                PlayerItemPopupConfig config = PlayerItemPopupConfig.Get(TradeBadgesTask.TradeItem, PopupMessageType.Add, TradeBadgesTask.TradeAmount * _badgesToUse, 0, false);
                ShowPlayerItemPopupSignal.Dispatch(config, () => { });
                Release();
            }
        }

        private void HighlightAvailableBadges()
        {
            ShowAvailableBadgesSignal.Dispatch();
            ShowJournalSignal.Dispatch(false);
        }
    }
}
