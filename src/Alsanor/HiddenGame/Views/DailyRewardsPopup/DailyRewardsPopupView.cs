/*
 * Draws the daily rewards popup: the row of reward items, an optional special-reward energy bar
 * and its title, and the claim and close buttons. The mediator sets displayState and then calls
 * the setup methods; SetupRewardItems records which item is to be claimed. Button clicks are only
 * reported through ClaimRewardSignal and ClosePopupRewardSignal. Closing plays a named hide clip
 * and invokes the caller's callback once the clip's routine finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Views.Common;

namespace Alsanor.HiddenGame.Views.DailyRewardsPopup
{
  public class DailyRewardsPopupView : BaseView
  {
    private const string ENERGY_BAR_VALUE_FORMAT = "{0}/{1}";

    private const int ENERGY_PROGRESSION_BAR_WIDTH = 1000;

    private const string CLOSE_POPUP_ANIMATION = "DailyRewardPopupHide";
    
    public enum DisplayState
    {
      Claim,
      NextDay
    }
    
    [HideInInspector]
    public DisplayState displayState;
    
    public DailyRewardItemView[] rewardItems;

    [HideInInspector]
    public DailyRewardItemView rewardToBeClaimed;
    
    /// <summary>
    /// Assigned in both display states, unlike rewardToBeClaimed, so the close button can always
    /// stop this item's to-claim animation.
    /// </summary>
    private DailyRewardItemView currentRewardToBeClaimed; //item that correspond to what is currently in the player model as his dailyRewardClaimDay
    
    public GameObject aliceSpecialReward;
    
    public GameObject aliceRegular;
    
    public Text specialRewardTitle;
    
    public Text energyBarOldValue;
    
    public Text energyBarNewValue;

    public Image energyBarProgression;

    public Image energyBarUpcomingProgression;

    public Sprite[] rewardsIcons;

    public Button claimButton;

    public Button closeButton;

    public GameObject skipText;
    
    public strange.extensions.signal.impl.Signal ClaimRewardSignal = new strange.extensions.signal.impl.Signal();
    
    public strange.extensions.signal.impl.Signal ClosePopupRewardSignal = new strange.extensions.signal.impl.Signal();

    protected override void Awake()
    {
      base.Awake();
      // The buttons call their handlers below, as the popup's prefab wired them.
      claimButton.onClick.AddListener(OnClaimButtonClick);
      closeButton.onClick.AddListener(OnCloseButtonClick);
    }
    
    public void DeactivateSpecialRewardUI()
    {
      // Swaps to the regular image when there is no special reward to show progress toward.
      aliceSpecialReward.SetActive(false);
      aliceRegular.SetActive(true);
    }
    
    public void SetupSpecialReward(int oldValue, int newValue, float progressionBarPercentage, float progressionBarUpcomingPercentage, int specialRewardClaimDay)
    {
      SetupEnergyBarValues(oldValue, newValue);
      SetupSpecialProgressionBar(progressionBarPercentage, progressionBarUpcomingPercentage);
      SetupSpecialRewardTitle(specialRewardClaimDay);
    }

    private void SetupEnergyBarValues(int oldValue, int newValue)
    {
      energyBarOldValue.text = string.Format(ENERGY_BAR_VALUE_FORMAT, oldValue, oldValue);
      energyBarNewValue.text = string.Format(ENERGY_BAR_VALUE_FORMAT, newValue, newValue);
    }

    private void SetupSpecialProgressionBar(float progressionBarPercentage, float progressionBarUpcomingPercentage)
    {
      // Both values are Image fill amounts in the 0 to 1 range; the upcoming bar lies behind the
      // current one and shows the gain the claim adds.
      energyBarUpcomingProgression.fillAmount = progressionBarUpcomingPercentage;
      energyBarProgression.fillAmount = progressionBarPercentage;
    }

    private void SetupSpecialRewardTitle(int specialRewardClaimDay)
    {
      // The day is formatted into the localized title, and the whole title is upper-cased.
      specialRewardTitle.text = Localization.GetFormattedText("dailyreward.energyupgrade.title", specialRewardClaimDay).ToUpper();
    }

    public void SetupRewardItems(List<DailyReward> dailyRewards)
    {
      // Loops over the view's item slots and indexes dailyRewards in step, so the list needs at
      // least as many entries as rewardItems.
      for(int i=0; i < rewardItems.Length; i ++)
      {
        if (dailyRewards[i].toBeClaimed)
        {
          if (displayState == DisplayState.Claim)
          {
            // Only the claim state picks the item that Claim will later animate; a next-day setup
            // keeps the earlier choice.
            rewardToBeClaimed = rewardItems[i];
          }

          currentRewardToBeClaimed = rewardItems[i];
        }
        
        rewardItems[i].Setup(dailyRewards[i], GetRewardSprite(dailyRewards[i]), displayState);
      }
    }

    public void SetupViewForNextDay()
    {
      closeButton.gameObject.SetActive(true);
      skipText.SetActive(true);
      claimButton.gameObject.SetActive(false);
    }
    
    private Sprite GetRewardSprite(DailyReward dailyReward)
    {
      // Gives the first icon whose name contains the reward item's enum text, ignoring case, or
      // null when none matches.
      return rewardsIcons.FirstOrDefault(icon => icon.name.ContainsIgnoreCase(dailyReward.item.ToString()));
    }

    public void OnClaimButtonClick()
    { 
      // Disabling the button before dispatching stops repeated clicks from sending the claim
      // signal again.
      claimButton.interactable = false;
      claimButton.animation.Stop();
      ClaimRewardSignal.Dispatch();
    }

    public void OnCloseButtonClick()
    {
      // The to-claim animation is stopped and hidden before the close request is sent, so it does
      // not keep playing over the hide animation.
      currentRewardToBeClaimed.toClaimAnim.Stop();
      currentRewardToBeClaimed.toClaimAnim.gameObject.SetActive(false);
      closeButton.interactable = false;
      ClosePopupRewardSignal.Dispatch();
    }

    public void Claim()
    {
      rewardToBeClaimed.Claim();
    }

    public void ClosePopup(Action callback)
    {
      StartCoroutine(ShowCloseAnimationRoutine(callback));
    }

    private IEnumerator ShowCloseAnimationRoutine(Action callback)
    {
      animation.clip = animation.GetClip(CLOSE_POPUP_ANIMATION);
      // Waits for the whole hide clip before invoking the callback; the mediator uses that
      // callback to dispatch its close signal.
      yield return StartCoroutine(animation.PlayAnimationRoutine());
      callback();
    }
  }
}
