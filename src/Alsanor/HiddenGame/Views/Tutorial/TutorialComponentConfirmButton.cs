/*
 * Shows one tutorial UI object when the requested step equals the configured step and hides it on
 * reset; any other step leaves the object as it was.
 */
using UnityEngine;
using Alsanor.HiddenGame.Model.Tutorial;
namespace Alsanor.HiddenGame.Views.Tutorial {
  public class TutorialComponentConfirmButton : BaseTutorialComponent {
    [SerializeField] private GameObject _tutorialUI;

    [SerializeField]
    private TutorialStep _tutorialStepToCheck;

    public override void SetupTutorialUI(TutorialStep tutorialType) {
      if (tutorialType == _tutorialStepToCheck) {
        _tutorialUI.SetActive(true);
      }
    }

    public override void ResetTutorialUI() {
      _tutorialUI.SetActive(false);
    }
  }
}
