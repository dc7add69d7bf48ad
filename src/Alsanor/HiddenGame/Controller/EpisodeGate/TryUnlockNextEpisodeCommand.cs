/*
 * Lets the player spend in-game cash to get past the gate in front of the next episode. Execute
 * compares the player's cash with Cost, which by default comes from the gate config for the
 * current episode. On success it deducts the cash, shows the spend, runs ActOnPurchase, reports
 * the purchase and saves the episode progress; otherwise it fails the command and shows the
 * out-of-cash prompt. Subclasses change the price, the reported item or the purchase effect by
 * overriding the three virtual members.
 */
namespace Alsanor.HiddenGame.Controller.EpisodeGate
{
    using Alsanor.HiddenGame.Constants;
    using Alsanor.HiddenGame.Model.Player.Progress;
    using Alsanor.HiddenGame.Service;
    using Alsanor.HiddenGame.Service.Configuration;
    using strange.extensions.command.impl;

    public class TryUnlockNextEpisodeCommand : Command
    {
        [Inject]
        public Player Player { get; set; }

        [Inject]
        public ShowOutOfItemSignal ShowOutOfItemSignal { get; set; }

        [Inject]
        public ShowSpendItemMenuSignal ShowSpendItemMenuSignal { get; set; }

        [Inject]
        public IEpisodeManager EpisodeManager { get; set; }

        [Inject]
        public EpisodeGateConfigManager EpisodeGateConfigManager { get; set; }

        [Inject]
        public TrackFunnelSignal TrackFunnelSignal { get; set; }

        [Inject]
        public ITrackingService TrackingService { get; set; }

        [Inject]
        public SaveEpisodeProgressSignal SaveEpisodeProgressSignal { get; set; }

        [Inject]
        public ITimeService TimeService { get; set; }

        protected virtual int Cost
        {
            get
            {
                return this.EpisodeGateConfigManager.GetNextEpisodeUnlockCost(this.Player.CurrentEpisodeId);
            }
        }

        protected virtual PlayerItem PurchasedItem
        {
            get
            {
                return PlayerItem.EpisodeGateSkip;
            }
        }

        public override void Execute()
        {
            // Cost is read into a local so the comparison and the deduction use the same value: 50
            // cash and a cost of 30 leaves 20, while 20 cash fails.
            int cost = this.Cost;
            if (this.Player.Cash >= cost)
            {
                this.Player.Cash -= cost;
                this.ShowSpendItemMenuSignal.Dispatch(Model.Player.Progress.PlayerItem.Cash, this.Cost);

                this.ActOnPurchase();

                // PurchasedItem is used only in this tracking call, which is why a subclass can
                // override it to report the purchase as a different item.
                this.TrackingService.TrackInGamePurchase(this.PurchasedItem, cost, 1);
                // The save runs after ActOnPurchase so the flag it sets on the episode progress is
                // stored.
                this.SaveEpisodeProgressSignal.Dispatch(this.Player.CurrentEpisode.Progress);
            }
            else
            {
                // The command is marked as failed before the out-of-cash prompt is dispatched, and
                // no cash is taken.
                this.Fail();
                this.ShowOutOfItemSignal.Dispatch(Model.Player.Progress.PlayerItem.Cash);
            }
        }

        protected virtual void ActOnPurchase()
        {
            // Records on the current episode's progress that its timer before the next episode was
            // skipped.
            this.Player.CurrentEpisode.Progress.HasSkippedTimerForNextEpisode = true;

            var nextEpisodeId = this.EpisodeManager.GetNextEpisodeId(this.Player.CurrentEpisodeId);
            // The funnel event name joins the next episode id and the funnel type with a dot.
            this.TrackFunnelSignal.Dispatch(string.Format("{0}.{1}", nextEpisodeId, FunnelType.episodegate_skipped), false);
        }
    }
}
