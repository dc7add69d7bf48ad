/*
 * For the timer-start, timer-skip and badge-task steps, the tutorial object is shown, the matching
 * clip is played and a click listener is attached to the task button. The first click dispatches
 * ProcessTaskSignal with the first open task of the player's current episode. Other steps do
 * nothing. ResetTutorialUI detaches the listener and hides the object.
 */
using UnityEngine;
using System.Linq;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Tutorial;
using UnityEngine.UI;

namespace Alsanor.HiddenGame.Views.Tutorial {
  public class TutorialComponentJournal : BaseTutorialComponent {
    [Inject]
    public ProcessTaskSignal ProcessTaskSignal { get; set; }
    [Inject]
    public Player Player { get; set; }

    [SerializeField] private GameObject _tutorialObject;
    [SerializeField] private new Animation _animation;
    [SerializeField] private AnimationClip _badgeTaskAnimation;
    [SerializeField] private AnimationClip _timerTaskStartAnimation;
    [SerializeField] private AnimationClip _timerTaskSkipAnimation;

    [SerializeField] private Button _tutorialTaskButton;

    private bool _clicked;

    public override void SetupTutorialUI(TutorialStep tutorialType) {
      switch (tutorialType) {
        case TutorialStep.TimerTaskStart:
          EnableTutorialAndPlayAnimation(_timerTaskStartAnimation);
          break;
        case TutorialStep.TimerTaskSkip:
          EnableTutorialAndPlayAnimation(_timerTaskSkipAnimation);
          break;
        case TutorialStep.BadgeTask:
          EnableTutorialAndPlayAnimation(_badgeTaskAnimation);
          break;
      }
    }

    private void EnableTutorialAndPlayAnimation(AnimationClip clip) {
      // Cleared on every setup, so each step allows exactly one dispatch.
      _clicked = false;
      // Added on every setup. A second setup without a reset adds it twice, but the _clicked guard
      // still limits the dispatch to one.
      _tutorialTaskButton.onClick.AddListener(SendProcessTaskSignal);

      _tutorialObject.SetActive(true);
      _animation.clip = clip;
      _animation.Play();
    }

    private void SendProcessTaskSignal() {
      if (_clicked) {
        return;
      }

      _clicked = true;
      // First() throws if the current episode has no open tasks.
      ProcessTaskSignal.Dispatch(Player.CurrentEpisode.OpenTasks.First());
    }

    public override void ResetTutorialUI() {
      _tutorialTaskButton.onClick.RemoveListener(SendProcessTaskSignal);
      _tutorialObject.SetActive(false);
    }
  }
}
