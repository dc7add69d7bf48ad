/*
 * Mediates the daily rewards popup between the view and the app's signals. SetupDailyRewardSignal
 * puts the view in its claim state. A claim button press is forwarded as ClaimDailyRewardSignal.
 * SetupDailyRewardForNextDaySignal then redraws the popup as already claimed, plays the claim on
 * the item chosen earlier and unlocks closing. A close request from the view's button or the back
 * button runs the hide animation before CloseDailyRewardPopupSignal is dispatched.
 */
using strange.extensions.mediation.impl;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Views.DailyRewardsPopup
{
  public class DailyRewardsPopupMediator : Mediator
  {
    /// <summary>
    /// Day handed over by the claim setup; the next-day setup leaves it untouched, so
    /// ShouldDisplayClaimInView still sees the day that was just claimed.
    /// </summary>
    public int rewardToBeClaimedDay = 0;

    [Inject]
    public DailyRewardsPopupView View { get; set; }

    [Inject]
    public SetupDailyRewardSignal SetupDailyRewardSignal { get; set; }

    [Inject]
    public ClaimDailyRewardSignal ClaimDailyRewardSignal { get; set; }
    
    [Inject]
    public SetupDailyRewardForNextDaySignal SetupDailyRewardForNextDaySignal { get; set; }

    [Inject]
    public CloseDailyRewardPopupSignal CloseDailyRewardPopupSignal { get; set; }

    /// <summary>
    /// Stays false until the next-day setup, so close and back presses are ignored while a reward
    /// is still unclaimed.
    /// </summary>
    private bool canClose;
    
    public override void OnRegister()
    {
      base.OnRegister();

      SetupDailyRewardSignal.AddListener(SetupViewForClaim);
      View.ClaimRewardSignal.AddListener(ClaimReward);
      SetupDailyRewardForNextDaySignal.AddListener(SetupViewForNextDay);
      View.ClosePopupRewardSignal.AddListener(ClosePopup);
      // Pushed here and popped in OnRemove with the same delegate, so the back handler lives only
      // as long as this mediator is registered.
      BackButtonView.PushBackButtonHandler(ClosePopup);
    }
    
    public override void OnRemove()
    {
      // Each injected reference is checked for null before its listener is removed, so removal
      // does not throw when a reference is missing.
      if (SetupDailyRewardSignal != null)
      {
        SetupDailyRewardSignal.RemoveListener(SetupViewForClaim);
      }

      if (View != null)
      {
        View.ClaimRewardSignal.RemoveListener(ClaimReward);
      }
      
      if (SetupDailyRewardForNextDaySignal != null)
      {
        SetupDailyRewardForNextDaySignal.RemoveListener(SetupViewForNextDay);
      }

      if (View != null)
      {
        View.ClosePopupRewardSignal.RemoveListener(ClosePopup);
      }
      
      BackButtonView.PopBackButtonHandler(ClosePopup);
    }
    
    private void SetupViewForClaim(int playerDailyRewardClaimDay, System.Collections.Generic.List<DailyReward> dailyRewards, DailyReward nextSpecialReward, int currentMaxEnergy)
    {
      rewardToBeClaimedDay = playerDailyRewardClaimDay;
      // Set before Setup because SetupRewardItems reads displayState and passes it to every item.
      View.displayState = DailyRewardsPopupView.DisplayState.Claim;
      Setup(playerDailyRewardClaimDay, dailyRewards, nextSpecialReward, currentMaxEnergy, false);
    }
    
    private void SetupViewForNextDay(int playerDailyRewardNextClaimDay, System.Collections.Generic.List<DailyReward> dailyRewards, DailyReward nextSpecialReward, int currentMaxEnergy)
    {
      View.displayState = DailyRewardsPopupView.DisplayState.NextDay;
      // Passing claimed=true keeps the progress bar's upcoming fill equal to its current fill.
      Setup(playerDailyRewardNextClaimDay, dailyRewards, nextSpecialReward, currentMaxEnergy, true);
      View.SetupViewForNextDay();
      canClose = true;
      if (ShouldDisplayClaimInView())
      {
        // Plays the claim on the view's rewardToBeClaimed. It was picked during the claim-state
        // setup, because a next-day setup never reassigns it.
        ClaimInView();
      }
    }

    private void Setup(int playerDailyRewardClaimDay, System.Collections.Generic.List<DailyReward> dailyRewards, DailyReward nextSpecialReward, int currentMaxEnergy, bool claimed)
    {
      if (nextSpecialReward != null)
      {
        // Progress toward the special reward's day, cast to float before dividing. With claim day
        // 3 and a special day of 7, old is 2/7 ≈ 0.29 and new is 3/7 ≈ 0.43. When already claimed,
        // both stay at 0.29.
        var oldSpecialRewardProgression = (float)(playerDailyRewardClaimDay - 1) / nextSpecialReward.dayNumber;
        var newSpecialRewardProgression = claimed ? oldSpecialRewardProgression : (float)playerDailyRewardClaimDay / nextSpecialReward.dayNumber;
        // Energy bar runs from the current maximum to that maximum plus the special reward's
        // amount.
        View.SetupSpecialReward(currentMaxEnergy, currentMaxEnergy + nextSpecialReward.amount, oldSpecialRewardProgression, newSpecialRewardProgression, nextSpecialReward.dayNumber);
      }
      else
      {
        View.DeactivateSpecialRewardUI();
      }
      View.SetupRewardItems(dailyRewards);
    }

    private void ClaimInView()
    {
      View.Claim();
    }

    /// <summary>
    /// False on days that are an exact multiple of the cycle constant, so no claim animation is
    /// played for those days.
    /// </summary>
    private bool ShouldDisplayClaimInView()
    {
      //7 because we want those day 7 items displayed as non-claimed on the DailyRewards popup
      return (rewardToBeClaimedDay % Constants.GameConstants.DAILY_REWARDS_CYCLE != 0);
    }

    private void ClosePopup()
    {
      if (this.canClose)
      {
        // Cleared before the animation starts, so a second press during the hide cannot start
        // another close.
        this.canClose = false;
        View.ClosePopup(HandleClosedInView);
      }
    }

    private void ClaimReward()
    {
      ClaimDailyRewardSignal.Dispatch();
    }

    private void HandleClosedInView()
    {
      CloseDailyRewardPopupSignal.Dispatch();
    }
  }
}
