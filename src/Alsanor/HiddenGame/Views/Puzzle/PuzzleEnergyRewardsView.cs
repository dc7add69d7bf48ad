/*
 * Shows the current energy reward as an "x" label and restarts the icon animation when the
 * rounded-up value changes.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;

namespace Alsanor.HiddenGame.Views.Puzzle
{
    public class PuzzleEnergyRewardsView : View
    {
        [SerializeField]
        Animation _energyIconAnimation;

        [SerializeField]
        Text _energyAmountLabel;

        /// <summary>
        /// -1 matches no rounded amount, so the first UpdateEnergy call always counts as a change.
        /// </summary>
        int _shownEnergyAmount = -1;

        public void UpdateEnergy(float amount)
        {
            // Rounds up, so 2.3 shows as x3. A drop to 0 updates the label but does not replay the
            // animation.
            int newEnergyAmount = Mathf.CeilToInt(amount);

            SetEnergyAmount(newEnergyAmount);
            if (_shownEnergyAmount != newEnergyAmount)
            {
				_shownEnergyAmount = newEnergyAmount;
                if (_shownEnergyAmount > 0)
                {
                    _energyIconAnimation.Rewind();
                    _energyIconAnimation.Play();
                }
            }
        }

        public void SetEnergyAmount(int amount)
        {
            _energyAmountLabel.text = string.Format("x{0}", amount);
        }

        public void SetAnimationSpeed(float timePerEnergy)
        {
            AnimationState clipState = _energyIconAnimation[_energyIconAnimation.clip.name];
            // Scales playback so one pass of the clip lasts timePerEnergy seconds: a 0.5 s clip at
            // 2 s per energy plays at speed 0.25.
            clipState.speed = clipState.length / timePerEnergy;
            _energyIconAnimation.playAutomatically = false;
        }
    }
}
