/*
 * During the HOItem step, the HUD is hidden and the colliders of all active hidden objects are
 * disabled. One object is then chosen, its collider is re-enabled and a spotlight is placed over
 * it, so only that object can be tapped. The dark overlays on the item slots are keyed by slot
 * text, which lets the chosen item's slot be uncovered. ResetTutorialUI replays the show-elements
 * clip backwards, restores the HUD and colliders, and hides the spotlight.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Tutorial;
using Alsanor.HiddenGame.Views.HOScene;
using Alsanor.HiddenGame.Views.Puzzle;
using Alsanor.HiddenContent;

namespace Alsanor.HiddenGame.Views.Tutorial {
  public class TutorialComponentHOScene : BaseTutorialComponent {
    /// <summary>
    /// Clip played in reverse by ToggleHudUI(true).
    /// </summary>
    private const string ANIMATION_SHOW_ELEMENTS = "ShowElementsAfterTutorial";

    [Inject]
    public HOGameModel HOGameModel { get; set; }

    [Inject]
    public GameSettings GameSettings { get; set; }

    [SerializeField]
    protected RectTransform TutorialSpotLight;

    [SerializeField]
    private HOHudView _hoHudView;

    [SerializeField]
    private HOHintButtonView _hintButtonView;

    [SerializeField]
    private HOHintButtonView _superHintButtonView;

    [SerializeField]
    private PuzzlePopupView _pauseMenuPanel;

    [SerializeField]
    private GameObject _pauseButton;

    [SerializeField]
    private GameObject _BottomBarTimer;

    /// <summary>
    /// Maps item-slot text to that slot's "_darken" sibling. It is built only in the HOItem branch,
    /// and ShowHOItem iterates it without a null check.
    /// </summary>
    private Dictionary<string, GameObject> _darkOverlaysForItemslots;

    private HOSceneView _hoSceneView;
    /// <summary>
    /// Lazy lookup; Unity's overloaded bool test triggers a new search once the cached view has
    /// been destroyed.
    /// </summary>
    private HOSceneView HoSceneView {
      get {
        if (!_hoSceneView) {
          _hoSceneView = FindObjectOfType<HOSceneView>();
        }
        return _hoSceneView;
      }
    }

    public override void SetupTutorialUI(TutorialStep tutorialType) {
      if (tutorialType == TutorialStep.HOItem) {
        // ToDictionary throws if two slots share the same text.
        _darkOverlaysForItemslots =
          _hoHudView._itemSlots.ToDictionary(itemSlot => itemSlot.text,
                                             itemSlot => itemSlot.transform.parent.FindChild("_darken").gameObject);
        // Order matters: all colliders are turned off first, and ShowHOItem then re-enables only
        // the chosen one.
        TurnOffUIForTutorial();
        ShowHOItem();
        _superHintButtonView.gameObject.SetActive(false);
        //Make sure that you cannot quit the tutorial
        _pauseMenuPanel.ToggleQuitButton(GameSettings.DebugUnlocked);
      }
    }

    private void ToggleHudUI(bool status) {
      if (status) {
        // Starting at normalized time 1 with speed -1 plays the clip from its end back to its
        // start.
        animation[ANIMATION_SHOW_ELEMENTS].normalizedTime = 1;
        animation[ANIMATION_SHOW_ELEMENTS].speed = -1;
        animation.Play(ANIMATION_SHOW_ELEMENTS);
      }
      else {
        animation.Stop();
      }
      _hintButtonView.gameObject.SetActive(status);
      // In debug-unlocked builds the pause button stays visible even while the HUD is hidden.
      _pauseButton.SetActive(status || GameSettings.DebugUnlocked);
      _BottomBarTimer.SetActive(status);

      if (_darkOverlaysForItemslots != null) {
        foreach (var darkOverlayForItemslot in _darkOverlaysForItemslots.Values) {
          // Overlays are the inverse of status: shown while the HUD is off, hidden when it is
          // restored.
          darkOverlayForItemslot.SetActive(!status);
        }
      }
    }

    void ToggleHOScene(bool status) {
      foreach (HOContainer hoContainer in HOGameModel.ActiveObjects) {
        if (hoContainer != null) {
          // Null slots in ActiveObjects are skipped.
          hoContainer.Collider.enabled = status;
        }
      }
    }

    void ShowHOItem() {
      HOContainer tutorialHoContainer;
      // An object with id "koala" or "redrose" is preferred; otherwise a random non-null active
      // object is used.
      int index = Array.FindIndex(HOGameModel.ActiveObjects,
                                  hoc => hoc != null && (hoc.Id == "koala" || hoc.Id == "redrose"));

      if (index != -1) {
        tutorialHoContainer = (HOContainer)HOGameModel.ActiveObjects[index].Clone();
      }
      else {
        tutorialHoContainer = (HOContainer)HOGameModel.ActiveObjects.Where(hoc => hoc != null).ToArray().RandomElement().Clone();
      }

      // The localized name is looked up with the key "<CompleteId>.<itemId>", for example
      // "SceneA.koala". It must equal a slot's text for that slot's overlay to be removed.
      String tutorialHOObjectName = Localization.GetText(HOGameModel.Scene.CompleteId + '.' + tutorialHoContainer.GetItemId());

      foreach (var item in _darkOverlaysForItemslots) {
        if (item.Key == tutorialHOObjectName) {
          item.Value.SetActive(false);
        }
      }

      //show window for tutorial
      TutorialSpotLight.gameObject.SetActive(true);

      // Converts the object's collider world position into the canvas anchored position the
      // spotlight uses.
      TutorialSpotLight.anchoredPosition =
        HoSceneView.SceneToCanvasPoint(tutorialHoContainer.Collider.transform.position, Vector2.zero);
      tutorialHoContainer.Collider.enabled = true;
    }

    void TurnOffUIForTutorial() {
      ToggleHudUI(false);
      ToggleHOScene(false);
    }

    public override void ResetTutorialUI() {
      // Reversal of TurnOffUIForTutorial, followed by hiding and recentering the spotlight.
      ToggleHudUI(true);
      ToggleHOScene(true);
      ResetTutorialSpotLight();
    }

    protected void ResetTutorialSpotLight() {
      TutorialSpotLight.gameObject.SetActive(false);
      TutorialSpotLight.anchoredPosition = Vector2.zero;
    }
  }
}
