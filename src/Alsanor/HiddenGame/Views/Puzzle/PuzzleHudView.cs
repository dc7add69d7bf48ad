/*
 * Holds the puzzle HUD: pause and tutorial buttons, the energy reward display, the skip button,
 * the pause popup and a tutorial panel. Start turns button and popup clicks into the view's
 * signals and hides every part. The mediator then drives visibility through the toggle methods and
 * feeds setup and per-frame values, which pass straight to the energy and skip subviews. Showing
 * the tutorial panel starts its animation and, when a full wait is requested, keeps taps disabled
 * until most of the clip has played.
 */
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Alsanor.HiddenGame.Views.Common;

namespace Alsanor.HiddenGame.Views.Puzzle
{
	public class PuzzleHudView : View
	{
		/// <summary>
		/// Fraction of the tutorial clip length after which taps are accepted; a 2 s clip enables
		/// taps after 1.7 s.
		/// </summary>
		const float PUZZLE_SKIP_TIME = 0.85f;

		[SerializeField]
		protected Button PauseButton;

		[SerializeField]
		protected Button TutorialButton;
		
		[SerializeField]
		protected PuzzleEnergyRewardsView PuzzleEnergyRewardsView;

		[SerializeField]
		protected PuzzleSkipButtonView PuzzleSkipButtonView;

		[SerializeField]
		protected PuzzlePopupView PuzzlePausePopup;

		private PuzzleTutorialPanel _puzzleTutorialPanel;

		internal readonly Signal<bool> PausePuzzleTriggeredSignal = new Signal<bool>();
		internal readonly Signal QuitButtonClickedSignal = new Signal();
		internal readonly Signal TutorialButtonClickedSignal = new Signal();
		internal readonly Signal SkipButtonClickedSignal = new Signal();

        public PuzzleTutorialPanel PuzzleTutorialPanel
        {
            get
            {
                if (_puzzleTutorialPanel == null)
                {
                    // Searches the parent's descendants, including inactive ones, so the panel is
                    // found even while hidden. The first match is cached for later calls.
                    _puzzleTutorialPanel = transform.parent.GetComponentsInChildren<PuzzleTutorialPanel>(true)[0];
                }

                return _puzzleTutorialPanel;
            }
        }

		protected override void Start()
		{
			TutorialButton.onClick.AddListener(() => TutorialButtonClickedSignal.Dispatch());
			// The pause button dispatches true and the popup's continue button dispatches false,
			// so one signal carries both directions.
			PauseButton.onClick.AddListener(() => PausePuzzleTriggeredSignal.Dispatch(true));
			PuzzlePausePopup.ContinueButtonClickedSignal.AddListener(() => PausePuzzleTriggeredSignal.Dispatch(false));
			PuzzlePausePopup.QuitButtonClickedSignal.AddListener(() => QuitButtonClickedSignal.Dispatch());
			PuzzleSkipButtonView.Button.onClick.AddListener(SkipButtonClickedSignal.Dispatch);

			ToggleHud(false);
			TogglePauseMenu(false);
			ToggleTutorialPanel(false);
		}

		internal void SetupEnergyRewardsViewAndSkipButtonView(int amount, float timePerEnergy, float timeToSolve)
        {
			PuzzleEnergyRewardsView.SetEnergyAmount(amount);
			PuzzleEnergyRewardsView.SetAnimationSpeed(timePerEnergy);
			PuzzleSkipButtonView.SetChargeTime(timeToSolve);
		}

		internal void UpdateEnergyRewardsView(float amount)
        {
			PuzzleEnergyRewardsView.UpdateEnergy(amount);
		}

		/// <summary>
		/// The skip button turns the elapsed seconds into a fill fraction.
		/// </summary>
		internal void UpdateSkipButtonView(float timeElapsedInSeconds)
        {
            PuzzleSkipButtonView.SetProgress(timeElapsedInSeconds);
		}

		internal void TogglePauseMenu(bool status)
		{
			PuzzlePausePopup.gameObject.SetActive(status);
		}
		
		internal void ToggleHud(bool status)
		{
			PauseButton.gameObject.SetActive(status);
			TutorialButton.gameObject.SetActive(status);
			PuzzleSkipButtonView.gameObject.SetActive(status);
			PuzzleEnergyRewardsView.gameObject.SetActive(status);
		}

        public virtual void ToggleTutorialPanel(bool status, bool fullWait = false)
        {
			PuzzleTutorialPanel.gameObject.SetActive(status);
            if (status)
            {
                StartCoroutine(PlayTutorialAnimation(fullWait));
            }
            else
            {
                // Hiding disables the panel's Animation component; PlayTutorialAnimation enables
                // it again on the next show.
                PuzzleTutorialPanel.TutorialAnimation.enabled = false;
            }
        }

        IEnumerator PlayTutorialAnimation(bool fullWait)
        {
            // Without fullWait, taps are accepted at once; the later assignment to true only
            // matters for a full wait.
            PuzzleTutorialPanel.TapEnabled = !fullWait;
            PuzzleTutorialPanel.TutorialAnimation.enabled = true;
            yield return new WaitForSeconds(PuzzleTutorialPanel.TutorialAnimation.clip.length*PUZZLE_SKIP_TIME);
            PuzzleTutorialPanel.TapEnabled = true;
        }
	}
}
