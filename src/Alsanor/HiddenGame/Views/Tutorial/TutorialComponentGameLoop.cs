/*
 * When the configured step arrives, a coroutine shows the tutorial object and plays its animation.
 * It then waits for a Fire1 press and dispatches the performed signal, then the badges signal.
 * Update samples the press every frame into a flag that the coroutine polls.
 */
using UnityEngine;
using System.Collections;
using strange.extensions.signal.impl;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Tutorial;

namespace Alsanor.HiddenGame.Views.Tutorial {
  public class TutorialComponentGameLoop : BaseTutorialComponent {
    [SerializeField] private GameObject _tutorialObject;
    [SerializeField] private new Animation _animation;
    [Inject] public ShowAvailableBadgesSignal ShowAvailableBadgesSignal { get; set; }

    [SerializeField]
    private TutorialStep _tutorialStepToCheck;

    private bool _screenGotTapped;

    public override void SetupTutorialUI(TutorialStep tutorialType) {
      if (tutorialType == _tutorialStepToCheck) {
        StartCoroutine(PlayAnimation());
      }
      else {
        ResetTutorialUI();
      }
    }

    private void Update() {
      // Overwritten every frame, so the flag is true only in the frame the button went down. A
      // press made while the animation still plays is lost.
      _screenGotTapped = Input.GetButtonDown("Fire1");
    }

    IEnumerator PlayAnimation() {
      _tutorialObject.SetActive(true);

      _animation.Play();
      while (_animation.isPlaying) {
        //Wait unit the Animation finished playing
        yield return null;
      }

      // Reached only after the animation has stopped, so only a tap after the animation ends
      // completes the step.
      while (!_screenGotTapped) {
        yield return null;
      }

      TutorialPerformedSignal.Dispatch();
      ShowAvailableBadgesSignal.Dispatch();
    }

    public override void ResetTutorialUI() {
      _tutorialObject.SetActive(false);
    }
  }
}
