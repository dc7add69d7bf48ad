/*
 * Grants the daily reward configured for GameState.DailyRewardDayToClaim and records the claim on
 * the player, which stops CheckDailyRewardCommand from showing the popup again today. It then
 * saves the player, sends a tracking event, and shows an item popup. The command stays retained
 * until that popup calls back into Release. A listener on the close-popup signal closes the daily
 * rewards main view once, whenever the signal fires.
 */
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Service;
using System;

namespace Alsanor.HiddenGame.Controller.DailyRewards
{
    public class ClaimDailyRewardCommand : strange.extensions.command.impl.Command
    {
        private const string TRACKING_EVENT = "claim_reward";

        [Inject]
        public DailyRewardsConfigManager ConfigManager { get; set; }

        [Inject]
        public Model.Player.Progress.Player Player { get; set; }

        [Inject]
        public Model.Player.GameState GameState { get; set; }

        [Inject]
        public ShowPlayerItemPopupSignal ShowPlayerItemPopupSignal { get; set; }

        [Inject]
        public SaveCurrentPlayerSignal SaveCurrentPlayerSignal { get; set; }

        [Inject]
        public CloseMainViewSignal CloseMainViewSignal { get; set; }

        [Inject]
        public CloseDailyRewardPopupSignal CloseDailyRewardPopupSignal { get; set; }

        [Inject]
        public ITrackingService TrackingService { get; set; }

        public override void Execute ()
        {
            // The listener is registered before anything else and removes itself in ClosePopup, so
            // it runs only once.
            CloseDailyRewardPopupSignal.AddListener (ClosePopup);

            int claimedDay = GameState.DailyRewardDayToClaim;

            DailyReward dailyReward = ConfigManager.GetDailyReward(claimedDay);

            // Any item type without a case here is not granted, but the day is still marked
            // claimed and tracked.
            AddDailyRewardToPlayer (dailyReward);
            // This records the day and date after the grant, and Execute saves immediately
            // afterwards.
            SetRewardClaimedControlData ();

            // The save comes after both the grant and the claim data, so both reach the saved
            // player together.
            SaveCurrentPlayerSignal.Dispatch ();

            TrackingService.TrackEvent(TRACKING_EVENT, dailyReward.dayNumber, dailyReward.item.ToString(), dailyReward.amount);

            DisplayPlayerItemPopup (dailyReward);
        }

        private void AddDailyRewardToPlayer(DailyReward dailyReward)
        {
            switch (dailyReward.item) {
            case Model.Player.Progress.PlayerItem.Cash:
                Player.Cash += dailyReward.amount;
                break;
            case Model.Player.Progress.PlayerItem.Energy:
                Player.Energy += dailyReward.amount;
                break;
            case Model.Player.Progress.PlayerItem.HintToken:
                Player.RegularHintCharge += dailyReward.amount;
                break;
            case Model.Player.Progress.PlayerItem.SuperHintToken:
                Player.SuperHintCharge += dailyReward.amount;
                break;
            case Model.Player.Progress.PlayerItem.EnergyBarExtension:
                AddEnergyBarExtension (dailyReward);
                break;
            default:
                break;
            }
        }

        /// <summary>
        /// specialUniqueId in the inventory blocks a duplicate grant, so each extension raises
        /// MaxEnergy only once. Example: MaxEnergy 50, amount 10, Energy 30 gives MaxEnergy 60 and
        /// Energy 60. Energy that is already at or above the new max is left alone.
        /// </summary>
        private void AddEnergyBarExtension(DailyReward dailyReward) {
            if (!Player.Inventory.Contains (dailyReward.specialUniqueId)) {
                Player.MaxEnergy += dailyReward.amount;
                Player.Inventory.Add (dailyReward.specialUniqueId);

                if (Player.Energy < Player.MaxEnergy) {
                    Player.Energy = Player.MaxEnergy;
                }
            }
        }

        private void SetRewardClaimedControlData()
        {
            Player.DailyRewardLastClaimedDay = GameState.DailyRewardDayToClaim;
            Player.DailyRewardsLastClaimDate = System.DateTime.Today;
        }

        private void DisplayPlayerItemPopup(DailyReward dailyReward)
        {
            Views.PlayerItemPopup.PlayerItemPopupConfig playerItemPopupConfig = Views.PlayerItemPopup.PlayerItemPopupConfig.Get (dailyReward.item, Views.PlayerItemPopup.PopupMessageType.Add, dailyReward.amount);

            // Retain comes before the dispatch, and Release is passed as the popup's callback,
            // which ends the command.
            Retain ();

            ShowPlayerItemPopupSignal.Dispatch (playerItemPopupConfig, Release);
        }

        private void ClosePopup()
        {
            CloseDailyRewardPopupSignal.RemoveListener (ClosePopup);
            // Closes the daily rewards popup scene that LoadDailyRewardSceneCommand loads.
            CloseMainViewSignal.Dispatch(Model.UI.MainView.DailyRewardsPopupScene);
        }
    }
}
