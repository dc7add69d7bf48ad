/*
 * Binds a puzzle view to the game's signals and drives its lifecycle. Setup, tutorial display and
 * start each remove their own listener, so each runs once, in the order their signals arrive.
 * Pause requests from the back button and from app pause go through PuzzlePaused, which dispatches
 * only when the requested state differs from the model. Finishing waits for the view's delay, then
 * either fades to black when the current task has completion dialogue or ends straight away.
 * Skipping hides the view and dispatches completion and end at once.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Puzzle;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player;
using System.Collections.Generic;

namespace Alsanor.HiddenGame.Views.Puzzle {
  public abstract class BasePuzzleMediator<TPuzzleView, TPuzzleConfig> : Mediator where TPuzzleView : BasePuzzleView<TPuzzleConfig> where TPuzzleConfig : PuzzleConfig {

    private bool _hasStarted;

    [Inject]
    public TPuzzleView View { get; set; }

    [Inject]
    public SetupPuzzleViewSignal SetupPuzzleViewSignal { get; set; }

    [Inject]
    public StartPuzzleSignal StartPuzzleSignal { get; set; }

    [Inject]
    public PuzzlePausedSignal PuzzlePausedSignal { get; set; }

    [Inject]
    public PuzzleCompletedSignal PuzzleCompletedSignal { get; set; }

    [Inject]
    public ShowPuzzleTutorialSignal ShowPuzzleTutorialSignal { get; set; }

    [Inject]
    public EndPuzzleSignal EndPuzzleSignal { get; set; }

    [Inject]
    public PuzzleGameModel PuzzleGameModel { get; set; }

    [Inject]
    public Player Player { get; set; }

    [Inject]
    public QuitPuzzleSignal QuitPuzzleSignal { get; set; }

    [Inject]
    public SkipPuzzleSignal SkipPuzzleSignal { get; set; }

    [Inject]
    public PlaySFXSignal PlaySFXSignal { get; set; }

    [Inject]
    public GameState GameState { get; set; }

    [Inject]
    public ShowLoadingMenuSignal ShowLoadingMenuSignal{ get; set; }

    [Inject]
    public LoadingFadeinCompletedSignal LoadingFadeinCompletedSignal { get; set; }

    public override void OnRegister() {
      SetupPuzzleViewSignal.AddListener(SetupPuzzleView);
      StartPuzzleSignal.AddListener(StartGame);
      ShowPuzzleTutorialSignal.AddListener(ShowStartPuzzleTutorial);
      PuzzlePausedSignal.AddListener(HandlePuzzlePaused);
      QuitPuzzleSignal.AddListener(Quit);
      SkipPuzzleSignal.AddListener(HandlePuzzleSkipped);
      // The reported status is ignored: any change in app pause state requests a pause, never a
      // resume.
      View.AppPauseStatusChangedSignal.AddListener((appPause) => {
        PuzzlePaused(true);
      });
      BackButtonView.PushBackButtonHandler(HandleBackButtonPressed);
    }

    public override void OnRemove() {
      SetupPuzzleViewSignal.RemoveListener(SetupPuzzleView);
      StartPuzzleSignal.RemoveListener(StartGame);
      ShowPuzzleTutorialSignal.RemoveListener(ShowStartPuzzleTutorial);
      PuzzlePausedSignal.RemoveListener(HandlePuzzlePaused);
      QuitPuzzleSignal.RemoveListener(Quit);
      SkipPuzzleSignal.RemoveListener(HandlePuzzleSkipped);
      BackButtonView.PopBackButtonHandler(HandleBackButtonPressed);
    }

    protected virtual void SetupPuzzleView(PuzzleConfig config, Dictionary<string, Sprite> sprites) {
      SetupPuzzleViewSignal.RemoveListener(SetupPuzzleView);
      // The config is cast to the subclass's config type, so a config of another type throws here.
      View.SetupPuzzleView((TPuzzleConfig)config, sprites, AssetFormats.GetAssetScaleFactor(GameConstants.IsBundledEpisode(Player.CurrentEpisodeId)));
    }

    private void ShowStartPuzzleTutorial(bool fullWait) {
      ShowLoadingMenuSignal.Dispatch(LoadingState.End);

      ShowPuzzleTutorialSignal.RemoveListener(ShowStartPuzzleTutorial);
      View.ShowPuzzle(true);
    }

    protected virtual void StartGame() {
      StartPuzzleSignal.RemoveListener(StartGame);
      PuzzleGameModel.Paused = false;

      View.StartPuzzle();

      _hasStarted = true;
    }

    private void PuzzlePaused(bool pause) {
      if (PuzzleGameModel.Paused == pause) {
        return;
      }

      // The dispatch reaches HandlePuzzlePaused, which stores the value in the model, with the
      // tutorial flag false.
      PuzzlePausedSignal.Dispatch(pause, false);
    }

    protected virtual void HandlePuzzlePaused(bool pause, bool showTutorial) {
      PuzzleGameModel.Paused = pause;
    }

    private void Quit() {
      GameState.PuzzleGameModel = null;
    }

    protected virtual void AutoComplete() {
      View.ShowPuzzle(false);
      PuzzleCompletedSignal.Dispatch();
      EndPuzzleSignal.Dispatch();
    }

    protected void EndGame() {
      PuzzleGameModel.Paused = true;

      // With completion dialogue present, the view's callback starts a fade to black before
      // ending; otherwise it ends the puzzle directly. PuzzleCompletedSignal goes out right away,
      // before either callback runs after the view's delay.
      if (Player.CurrentTask.DialogueComplete != null && !Player.CurrentTask.DialogueComplete.Lines.IsNullOrEmptyCollection()) {
        View.ShowFinishedPuzzle(HandleShowFinishedPuzzleDone);
      } else {
        View.ShowFinishedPuzzle(HandleLoadingFadeinCompleted);
      }

      PuzzleCompletedSignal.Dispatch();
    }

    private void HandleShowFinishedPuzzleDone() {
      // Subscribes before dispatching the fade so the completion signal cannot be missed; the
      // handler removes itself when it runs.
      LoadingFadeinCompletedSignal.AddListener(HandleLoadingFadeinCompleted);
      ShowLoadingMenuSignal.Dispatch(LoadingState.FadeToBlack);
    }

    private void HandleLoadingFadeinCompleted() {
      LoadingFadeinCompletedSignal.RemoveListener(HandleLoadingFadeinCompleted);
      View.ShowPuzzle(false);
      EndPuzzleSignal.Dispatch();
    }

    private void HandlePuzzleSkipped() {
      AutoComplete();
    }

    private void HandleBackButtonPressed() {
      // Toggles pause only once the puzzle has started and its view is active, so presses during
      // setup or the tutorial do nothing here.
      if (View.gameObject.activeInHierarchy && _hasStarted) {
        PuzzlePaused(!PuzzleGameModel.Paused);
      }
    }

  }
}
