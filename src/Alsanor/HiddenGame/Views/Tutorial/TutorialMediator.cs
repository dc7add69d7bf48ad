/*
 * Wires the tutorial signals to the view's component. A show-step signal sets up the UI and pushes
 * a no-op back-button handler, and a step-performed signal resets the UI and pops that handler.
 * The component's own performed signal is forwarded as the global step-performed signal, so
 * finishing a step leads back to this mediator's reset.
 */
using strange.extensions.mediation.impl;
using UnityEngine;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Tutorial;

namespace Alsanor.HiddenGame.Views.Tutorial {
  public class TutorialMediator : Mediator {
    [Inject]
    public TutorialView View { get; set; }

    [Inject]
    public ShowTutorialStepSignal ShowTutorialStepSignal { get; set; }

    [Inject]
    public TutorialStepPerformedSignal TutorialStepPerformedSignal { get; set; }

    public override void OnRegister() {
      ShowTutorialStepSignal.AddListener(SetupTutorialUI);
      TutorialStepPerformedSignal.AddListener(ResetTutorialUI);
      View.TutorialComponent.TutorialPerformedSignal.AddListener(TutorialStepPerformedSignal.Dispatch);
    }

    public override void OnRemove() {
      ShowTutorialStepSignal.RemoveListener(SetupTutorialUI);
      TutorialStepPerformedSignal.RemoveListener(ResetTutorialUI);
      View.TutorialComponent.TutorialPerformedSignal.RemoveListener(TutorialStepPerformedSignal.Dispatch);
      BackButtonView.PopBackButtonHandler(BlockAndroidBackButton);
    }

    /// <summary>
    /// Pushed while a step is shown; because it does nothing, the back button has no effect until
    /// the handler is popped.
    /// </summary>
    private void BlockAndroidBackButton() {
      //do nothing to lock back button for android debug builds
    }

    private void SetupTutorialUI(TutorialStep tutorialType) {
      View.TutorialComponent.SetupTutorialUI(tutorialType);
      BackButtonView.PushBackButtonHandler(BlockAndroidBackButton);
    }

    private void ResetTutorialUI() {
      View.TutorialComponent.ResetTutorialUI();
      BackButtonView.PopBackButtonHandler(BlockAndroidBackButton);
    }
  }
}
