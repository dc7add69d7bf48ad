/*
 * Runs a fade-to-black loading cover driven by two animation clips and the _fadedToBlack flag;
 * Awake starts it covered, with the panel on and the spinner shown. ShowLoading and HideLoading
 * each call their callback at once when nothing needs to change, add it to the pending delegate of
 * the clip already playing, or start that clip in a coroutine that invokes and clears the pending
 * delegate when the clip ends. A request made while the opposite clip plays is queued to rerun
 * after it.
 */
namespace Alsanor.HiddenGame.Views.Common {
    using System;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;
    using Alsanor.HiddenGame.Android;
    using Alsanor.HiddenGame.Controller;

    public class LoadingMenuView : BaseView {

        [SerializeField]
        private GameObject _panelFullLoad;

        [SerializeField]
		private AnimationClip _fadeToBlack;

		[SerializeField]
		private AnimationClip _fadeToClear;

        [SerializeField]
		private Image _iconImage;

        public Text Label;

        private bool _fadedToBlack;
        private Action _loadingFadeInCompleted;
        private Action _loadingFadeoutCompleted;

        #region Monobehaviour

        protected override void Awake() {
            base.Awake();
            _fadedToBlack = true;
            _panelFullLoad.SetActive (true);
            ProgressSpinner.ShowSpinner();
        }
			
		#endregion

        public void ShowLoading (LoadingState loadingState, Action loadingFadeinCompleted) {
			// If the panel is up and not fading in or out, the screen is treated as already covered and
			// the callback fires at once.
			if (_panelFullLoad.activeSelf && !IsAnimationPlaying(_fadeToBlack) && !IsAnimationPlaying(_fadeToClear)) {
                loadingFadeinCompleted();
				return;
			}

			if (IsAnimationPlaying(_fadeToClear)) {
				// Example: ShowLoading arrives during a fade-out; when it ends the flag is false
				// and the panel off, so the rerun starts a fade to black.
				_loadingFadeoutCompleted += () => ShowLoading(loadingState, loadingFadeinCompleted);
				return;
			}

			// Only this state turns the panel back on; other states fade with the panel as it is.
			if (loadingState == LoadingState.FadeToLoadingMenu) {
				_panelFullLoad.SetActive(true);
			}

			if (IsAnimationPlaying (_fadeToBlack)) {
                _loadingFadeInCompleted += loadingFadeinCompleted;
				return;
			}

			if (_fadedToBlack) {
                loadingFadeinCompleted();
				return;
			}

			// play new desired animation
			StartCoroutine(PlayFadeToBlackAnimation(loadingFadeinCompleted));
		}

        private IEnumerator PlayFadeToBlackAnimation(Action loadingFadeInCompleted)
        {
            ProgressSpinner.ShowSpinner();
            _loadingFadeInCompleted += loadingFadeInCompleted;
            yield return StartCoroutine(animation.PlayAnimationRoutine(_fadeToBlack));
            // The flag is set before the callbacks run, so a callback that calls HideLoading sees
            // a covered screen and starts the fade out.
            _fadedToBlack = true;

            if (_loadingFadeInCompleted != null) {
                _loadingFadeInCompleted();
                _loadingFadeInCompleted = null;
            }
        }

		public void HideLoading(Action loadingFadeOutCompleted) {
			// An inactive object cannot start coroutines, so the callback runs at once.
			if (!gameObject.activeInHierarchy) {
                loadingFadeOutCompleted();
				return;
			}

			if (IsAnimationPlaying(_fadeToBlack)) {
                _loadingFadeInCompleted += () => HideLoading(loadingFadeOutCompleted);
				return;
			}

			if (IsAnimationPlaying (_fadeToClear)) {
                _loadingFadeoutCompleted += loadingFadeOutCompleted;
				return;
			}

			if (!_fadedToBlack) {
                loadingFadeOutCompleted();
				return;
			}
				
			// play hide animation
			StartCoroutine (PlayHideAnimation(loadingFadeOutCompleted));
		}

        private bool IsAnimationPlaying(AnimationClip clip) {
			// Matching is by clip name, so both clips must be on the Animation component under
			// those names.
			return animation.IsPlaying (clip.name);
		}

        private IEnumerator PlayHideAnimation(Action completedAction) {
            _loadingFadeoutCompleted += completedAction;

            yield return StartCoroutine(animation.PlayAnimationRoutine(_fadeToClear));
            _fadedToBlack = false;
            _panelFullLoad.SetActive(false);

            if (_loadingFadeoutCompleted != null) {
                _loadingFadeoutCompleted();
                _loadingFadeoutCompleted = null;
            }
        }
	}
}
