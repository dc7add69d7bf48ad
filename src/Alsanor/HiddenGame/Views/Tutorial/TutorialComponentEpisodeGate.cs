/*
 * Shows the tutorial overlay and locks the close and preview buttons while the configured step is
 * active. Unlike the confirm-button component, any other step actively calls ResetTutorialUI,
 * which hides the overlay and makes every one of those buttons interactable again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Tutorial;
using Object = System.Object;

namespace Alsanor.HiddenGame.Views.Tutorial {
  public class TutorialComponentEpisodeGate : BaseTutorialComponent {
    [SerializeField] private List<Button> _closeButtons;
    [SerializeField] private Button _previewButton;
    [SerializeField] private GameObject _tutorialUI;

    [SerializeField]
    private TutorialStep _tutorialStepToCheck;

    public override void SetupTutorialUI(TutorialStep tutorialType) {
      AlsanorDebug.LogWarning(tutorialType, _tutorialStepToCheck);
      if (tutorialType == _tutorialStepToCheck) {
        _tutorialUI.SetActive(true);
        // Both buttons stay disabled only while the overlay is shown; ResetTutorialUI reverses
        // exactly these two changes.
        _closeButtons.ForEach(btn => btn.interactable = false);
        _previewButton.interactable = false;
      }
      else {
        ResetTutorialUI();
      }
    }

    public override void ResetTutorialUI() {
      _tutorialUI.SetActive(false);
      _closeButtons.ForEach(btn => btn.interactable = true);
      _previewButton.interactable = true;
    }
  }
}
