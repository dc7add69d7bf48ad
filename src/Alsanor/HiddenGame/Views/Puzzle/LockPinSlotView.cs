/*
 * Animates one lock pin between its up and down positions and reports clicks on its button through
 * a signal that carries the pin itself. Move, misclick, click and wave clips are blended on the
 * required Animation component. MoveCoroutine lets a caller wait for a move to finish. The wait
 * ends when neither move clip is still playing, or when TriggerEndOfAnimation has set a one-shot
 * flag.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using System.Collections;
using strange.extensions.signal.impl;

namespace Alsanor.HiddenGame.Views.Puzzle
{

    [RequireComponent(typeof(Animation))]
    public class LockPinSlotView : View
    {

        public Button PinButton;
        internal readonly Signal<LockPinSlotView> PinButtonClickedSignal = new Signal<LockPinSlotView>();

        [SerializeField] AnimationClip _moveUpAnimation;
        [SerializeField] AnimationClip _moveDownAnimation;
        [SerializeField] AnimationClip _misclickAnimtation;
        [SerializeField] AnimationClip _clickedAnimtation;
        [SerializeField] AnimationClip _waveAnimation;

        bool _isUp = false;
        bool _animationEnded = false;

        protected override void Start()
        {
            PinButton.onClick.AddListener(() => PinButtonClickedSignal.Dispatch(this));
        }

        /// <summary>
        /// Does nothing when the pin is already in the requested state, so callers can yield on it
        /// freely. The button is disabled while the pin is up.
        /// </summary>
        public IEnumerator MoveCoroutine(bool up)
        {
            if (_isUp != up)
            {
                _isUp = up;

                if (_isUp)
                {
                    animation.Blend(_moveUpAnimation.name, 1f, 0);
                }
                else
                {
                    animation.Blend(_moveDownAnimation.name, 1f, 0);
                }
                PinButton.enabled = !_isUp;

                while ((animation.IsPlaying(_moveUpAnimation.name) || animation.IsPlaying(_moveDownAnimation.name)) && !CheckAnimationEnded())
                {
                    yield return null;
                }
            }
        }

        public IEnumerator ShowMisclickCoroutine()
        {
            animation.Blend(_misclickAnimtation.name, 1f, 0);
            while (animation.IsPlaying(_misclickAnimtation.name))
            {
                yield return null;
            }
        }

        public void ShowClicked()
        {
            if (!_isUp)
            {
                animation.Blend(_clickedAnimtation.name, 1f, 0);
            }
        }

        public void ShowWave()
        {
            animation.Blend(_waveAnimation.name, 1f, 0);
        }

        /// <summary>
        /// Reads and clears the flag in one step, so each TriggerEndOfAnimation call ends at most
        /// one wait.
        /// </summary>
        private bool CheckAnimationEnded()
        {
            var ended = _animationEnded;
            _animationEnded = false;
            return ended;
        }

        public void TriggerEndOfAnimation()
        {
            _animationEnded = true;
        }
    }
}
