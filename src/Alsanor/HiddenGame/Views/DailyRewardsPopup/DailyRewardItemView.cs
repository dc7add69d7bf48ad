/*
 * Renders one day of the daily rewards popup from a DailyReward: the day label, amount, icon, a
 * claimable highlight and a claimed marker. Setup derives every element's visibility from
 * reward.toBeClaimed, reward.claimed and the popup's display state, so it can be called again to
 * refresh a reused item. Claim then plays the claimed animation over the item.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Model.Localization;

namespace Alsanor.HiddenGame.Views.DailyRewardsPopup
{
    public class DailyRewardItemView : MonoBehaviour
    {
        public Text dayCountLbl;
        public Text itemCountLbl;
        public Image itemSprite;
        public Button claimButton;
        public Animation toClaimAnim;
        public Animation claimedAnim;

        public void Setup(DailyReward reward, Sprite rewardSprite, DailyRewardsPopupView.DisplayState displayState)
        {
            dayCountLbl.text = Localization.GetFormattedText("dailyreward.day", reward.dayNumber);
            
            if (reward.toBeClaimed)
            {
                toClaimAnim.Play();
                toClaimAnim.gameObject.SetActive(true);
                
                // A claimable reward gets its button only when the popup is in the Claim state;
                // otherwise only the highlight animation runs.
                if (displayState == DailyRewardsPopupView.DisplayState.Claim)
                {
                    claimButton.gameObject.SetActive(true);
                }
                else
                {
                    claimButton.gameObject.SetActive(false);
                }
            }
            else
            {
                toClaimAnim.Stop();
                toClaimAnim.gameObject.SetActive(false);
                claimButton.gameObject.SetActive(false);
            }

            // A claimed day hides the count and icon and shows the claimed marker instead.
            if (reward.claimed)
            {
                itemCountLbl.gameObject.SetActive(false);
                itemSprite.gameObject.SetActive(false);
                claimedAnim.gameObject.SetActive(true);
            }
            else
            {
                itemCountLbl.gameObject.SetActive(true);
                itemSprite.gameObject.SetActive(true);
                claimedAnim.gameObject.SetActive(false);
            }

            // Special rewards always read x1; for example, amount 50 marked special shows "x1".
            // Other rewards show their amount, so amount 3 gives "x3".
            int itemCount = reward.special ? 1 : reward.amount;
            itemCountLbl.text = "x" + itemCount;
            itemSprite.sprite = rewardSprite;
        }

        public void Claim()
        {
            StartCoroutine(ShowClaimAnimationRoutine());
        }

        /// <summary>
        /// Stops the highlight, shows the claimed marker, then waits on
        /// claimedAnim.PlayAnimationRoutine as a nested coroutine. The count and icon stay visible
        /// until the next Setup.
        /// </summary>
        private IEnumerator ShowClaimAnimationRoutine()
        {
            toClaimAnim.Stop();
            claimedAnim.gameObject.SetActive(true);
            yield return StartCoroutine(claimedAnim.PlayAnimationRoutine());
        }
    }
}
