/*
 * Connects the main menu's episode map to the game's signals. On registration it subscribes its
 * handlers, lays out and wires the scene buttons for the player's current episode, prepares the
 * scene-locked popup, and pushes a back-button handler. A scene button click looks up the scene
 * and either opens the locked popup or dispatches the scene-info signal. The view runs progress
 * and status animations, and the mediator listens for the view's completion signal once per
 * animation before dispatching the next-animation signal. A reset runs OnRemove and then
 * OnRegister.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.mediation.impl;
using UnityEngine;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Views;
using Alsanor.HiddenGame.Views.Common;
using Player = Alsanor.HiddenGame.Model.Player.Progress.Player;

namespace Alsanor.HiddenGame.Views.MainMenu
{
    public class MainMenuMediator : Mediator, IMainMenuSubviewShown
    {
        [Inject]
        public MainMenuView View { get; set; }

        [Inject]
        public ShowSceneInfoSignal ShowSceneInfoSignal { get; set; }

        [Inject]
        public MainMenuSubviewShownSignal MainMenuSubviewShownSignal { get; set; }

        [Inject]
        public ShowEpisodeMapSignal ShowEpisodeMapSignal { get; set; }

        [Inject]
        public Model.Player.Progress.Player Player { get; set; }

        [Inject]
        public EpisodeProgressUpdatedSignal EpisodeProgressUpdatedSignal { get; set; }

        [Inject]
        public ShowMainMenuSignal ShowMainMenuSignal { get; set; }

        [Inject]
        public ShowSceneProgressAtSceneButtonSignal ShowSceneProgressAtSceneButtonSignal { get; set; }

        [Inject]
        public ShowSceneStatusChangeAtSceneButtonsSignal ShowSceneStatusChangeAtSceneButtonsSignal { get; set; }

        [Inject]
        public ShowBadgeEarnedAnimationSignal ShowBadgeEarnedAnimationSignal { get; set; }

        [Inject]
        public ShowNextMainMenuAnimationSignal ShowNextMainMenuAnimationSignal { get; set; }

        [Inject]
        public ShowAvailableBadgesSignal ShowAvailableBadgesSignal { get; set; }

        [Inject]
        public ShowAllScenesSignal ShowAllScenesSignal { get; set; }

        [Inject]
        public Model.Player.GameState GameState { get; set; }

        [Inject]
        public UpdateTopBarBadgesSignal UpdateTopBarBadgesSignal { get; set; }

        [Inject]
        public DisableInputSignal DisableInputSignal { get; set; }

		[Inject]
		public CheckAndResumePostGameplayAnimationSequenceSignal CheckAndResumePostGameplayAnimationSequenceSignal {
			get;
			set;
		}

        [Inject]
        public MainMenuMediatorResetSignal MainMenuMediatorResetSignal { get; set; }

        [Inject]
        public ShowGenericPopupSignal ShowGenericPopupSignal { get; set; }


        /// <summary>
        /// Read through View on each access, so it always reflects the buttons the episode map
        /// currently holds.
        /// </summary>
        private SceneButtonView[] sceneButtons { get { return View.SceneButtons; } }
        /// <summary>
        /// Built once in Setup; ShowSceneLockedPopup overwrites its body for each scene before
        /// showing it.
        /// </summary>
        private PopupConfig popupConfig;
        /// <summary>
        /// Mirrors the last DisableInputSignal value so HandleBackButton can ignore presses while
        /// input is off.
        /// </summary>
        private bool _inputDisabled;

        public override void OnRegister()
        {
            MainMenuSubviewShownSignal.AddListener(MainMenuSubviewShown);
            ShowAvailableBadgesSignal.AddListener(ShowAvailableBadges);
            ShowEpisodeMapSignal.AddListener(HandleShowEpisodeMap);
            ShowMainMenuSignal.AddListener(HandleShowMainMenuSignal);
            ShowSceneProgressAtSceneButtonSignal.AddListener(ShowSceneProgressAtSceneButton);
            ShowSceneStatusChangeAtSceneButtonsSignal.AddListener(ShowSceneStatusAtSceneButtons);
            DisableInputSignal.AddListener(HandleDisableInputSignal);
            ShowAllScenesSignal.AddListener(HighlightAllScenes);
            MainMenuMediatorResetSignal.AddListener(HandleReset);

            Setup();

            // Registered after Setup, so back presses route to HandleBackButton, which may open
            // the quit popup.
            BackButtonView.PushBackButtonHandler(HandleBackButton);
        }

        public override void OnRemove()
        {
            // Detaches click listeners before the view goes away; UnRegisterSceneButton skips the
            // same buttons that RegisterSceneButton skipped.
            if (sceneButtons != null)
            {
                foreach (var button in sceneButtons)
                {
                    UnRegisterSceneButton(button);
                }
            }

            MainMenuSubviewShownSignal.RemoveListener(MainMenuSubviewShown);
            ShowAvailableBadgesSignal.RemoveListener(ShowAvailableBadges);
            ShowEpisodeMapSignal.RemoveListener(HandleShowEpisodeMap);
            ShowMainMenuSignal.RemoveListener(HandleShowMainMenuSignal);
            ShowSceneProgressAtSceneButtonSignal.RemoveListener(ShowSceneProgressAtSceneButton);
            ShowSceneStatusChangeAtSceneButtonsSignal.RemoveListener(ShowSceneStatusAtSceneButtons);
            DisableInputSignal.RemoveListener(HandleDisableInputSignal);
            ShowAllScenesSignal.RemoveListener(HighlightAllScenes);
            MainMenuMediatorResetSignal.RemoveListener(HandleReset);

            // Dispatched with false and the ConfirmQuit id, the counterpart of the true dispatch
            // in ShowQuitGamePopup.
            ShowGenericPopupSignal.Dispatch (false, new PopupConfig() {
                id = GenericPopUpId.ConfirmQuit
            });
        }


        protected void Setup ()
		{
            SetupEpisodeMap();

            // The single button callback re-enables the scene buttons, which ShowSceneLockedPopup
            // disables through MainMenuSubviewShownSignal.
            popupConfig = PopupConfig.SceneLocked;
            popupConfig.buttonCallbacks = new UnityEngine.Events.UnityAction[] {
                () => {
                    EnableEpisodeMap(true);
                },
            };


        }

        private void HandleReset()
        {
            // OnRemove must run first so every listener is detached before OnRegister adds it
            // again; otherwise each signal would call its handler twice. OnRegister also rebuilds
            // the map and pushes the back handler again.
            OnRemove();
            OnRegister();
        }

        private void HandleBackButton()
        {
            // The quit popup cannot open while input is disabled or while the scene status-change
            // animation is still playing.
            if (_inputDisabled)
            {
                return;
            }

            if (View.IsAnimatingSceneStatusChange())
            {
                return;
            }

            ShowQuitGamePopup();
        }

        public void MainMenuSubviewShown (Type viewType)
        {
            // Any subview being shown, including popups this mediator opens, disables every scene
            // button so nothing beneath it can be clicked. Callers re-enable the buttons with
            // EnableEpisodeMap(true).
            EnableEpisodeMap(false);
        }

        private void ShowAvailableBadges()
        {
            // Dispatching with the main menu's own type reaches MainMenuSubviewShown and disables
            // the buttons. The EnableEpisodeMap(true) after it is what leaves the map clickable,
            // so the order matters.
            HighlightIncompletedScenes();
            MainMenuSubviewShownSignal.Dispatch(View.GetType());
            EnableEpisodeMap(true);
        }

        private void ShowSceneLockedPopup(Scene scene)
        {
            // Tries a scene-specific key first; a scene with Id "s3" gives
            // "s3.mainmenuscene.popupscenelocked". If no such key exists, it falls back to the
            // generic text, formatted with the localized text for scene.CompleteId.
            String sceneSpecificPopupLocalizationKey = scene.Id + ".mainmenuscene.popupscenelocked";
            String localizationValue;
            if (Localization.GetKeys().Contains(sceneSpecificPopupLocalizationKey))
            {
                localizationValue = Localization.GetText(sceneSpecificPopupLocalizationKey);
            }
            else
            {
                localizationValue = Localization.GetFormattedText("mainmenuscene.popupscenelocked", Localization.GetText(scene.CompleteId));
            }
            popupConfig.body = localizationValue;
            ShowGenericPopupSignal.Dispatch (true, popupConfig);
            // Disables the scene buttons until the popup's callback set up in Setup re-enables
            // them.
            MainMenuSubviewShownSignal.Dispatch (typeof(GenericPopupView));
        }

        private void ShowQuitGamePopup()
        {
            AlsanorDebug.Trace("Showing Quit game popup");
            // The first button quits the application and the second only closes the popup. Both
            // buttons auto-close, and the back button also closes the popup.
            ShowGenericPopupSignal.Dispatch (true, new PopupConfig() {
                id = GenericPopUpId.ConfirmQuit,
                title = Localization.GetText("quitdialog.body"),
                shouldCloseOnBackButton = true,
                shouldAutoClose =  new bool[]{true, true },
                buttonCaptions = new string[]{Localization.GetText("quitdialog.ok"), Localization.GetText("quitdialog.cancel")},
                buttonCallbacks = new UnityEngine.Events.UnityAction[] {()=> {Application.Quit();}, ()=> {}}
            });
        }

        private void HandleShowEpisodeMap()
        {
            EnableEpisodeMap (true);
        }

        private void SetupEpisodeMap()
        {
            if (sceneButtons != null)
            {
                foreach (var button in sceneButtons)
                {
                    UnRegisterSceneButton(button);
                }
            }

            // Listeners are removed before this call because ShowEpisodeMap reassigns each
            // button's SceneId. The scale factor depends on whether the current episode is
            // bundled, and the view multiplies the button positions by it.
            View.ShowEpisodeMap(Player.CurrentEpisode, Constants.AssetFormats.GetAssetScaleFactor(Constants.GameConstants.IsBundledEpisode(Player.CurrentEpisode.Id)));

            // Registration has to come after ShowEpisodeMap, because that is where each button
            // receives the SceneId that RegisterSceneButton looks up.
            foreach (var button in sceneButtons)
            {
                RegisterSceneButton(button);
            }

            EnableEpisodeMap(true);
        }

        private void RegisterSceneButton(SceneButtonView button)
        {
            var scene = Player.CurrentEpisode.FindItem<Scene>(button.SceneId);

            // A button whose SceneId matches no scene in the episode is hidden and gets no click
            // listener.
            if (scene == null)
            {
                button.gameObject.SetActive(false);
                return;
            }
            
            button.OnSceneButtonClicked.AddListener(HandleSceneButtonClicked);
            // Passes the scene's progress and the current hidden-object game model. It also passes
            // whether the scene is waiting to be shown as discovered, whether the last game was in
            // this scene and raised its mastery, and whether a status update is pending for it.
            button.SetupView (scene.Progress, GameState.HOGameModel, GameState.DiscoveredScenesToShow.Contains(scene), (GameState.HOGameModel != null && GameState.HOGameModel.Scene == scene && GameState.HOGameModel.MasteryProgressIncreased), GameState.ShowStatusUpdateForScenes.Contains(scene));
        }

        private void UnRegisterSceneButton(SceneButtonView button)
        {
            var scene = Player.CurrentEpisode.FindItem<Scene>(button.SceneId);

            if (scene == null)
            {
                return;
            }

            button.OnSceneButtonClicked.RemoveListener(HandleSceneButtonClicked);
        }

        private void EnableEpisodeMap(bool status)
        {
            // Applies to every button, including those that RegisterSceneButton hid.
            Array.ForEach(sceneButtons, (btn) => btn.Enable = status);
        }

        private void HandleSceneButtonClicked(String sceneId)
        {
			var visibleScene = Player.CurrentEpisode.FindItem<Scene> (sceneId);
			// A disabled scene gets the locked popup instead of the scene info screen.
			if (visibleScene.Progress.Disabled) {
				ShowSceneLockedPopup (visibleScene);
			} else {
				ShowSceneInfoSignal.Dispatch (visibleScene);
			}
        }

        private void HighlightIncompletedScenes()
        {
            // Among incomplete scenes, only those below their maximum mastery are highlighted;
            // with a mastery of 2 out of 3 the scene is highlighted, with 3 out of 3 it is not.
            View.HighlightScenButtons(Player.CurrentEpisode.FindIncompleteScenes().Where(scene => scene.Progress.Mastery < scene.MaxPossibleMastery).Select(scene => scene.Id).ToList());
        }

        private void HighlightAllScenesObjects()
        {
            View.HighlightScenButtons(Player.CurrentEpisode.FindAllPlayableScenes().Select(scene => scene.Id).ToList());
        }

        private void ShowSceneProgressAtSceneButton(HOGameModel hoGameModel)
        {
            // The top bar is set to the badge count from the start of the game before the progress
            // animation begins reporting badges through OnBadgeGained.
            UpdateTopBarBadgesSignal.Dispatch(hoGameModel.StartingBadges);
            // Attached for each animation and detached in ShowNextAnimation, so each completion
            // dispatches the next-animation signal exactly once.
            View.SceneButtonsAnimationCompletedSignal.AddListener(ShowNextAnimation);
            View.ShowSceneProgressAnimation(hoGameModel, OnBadgeGained);
        }

        private void OnBadgeGained(int badgeToDisplay)
        {
            ShowBadgeEarnedAnimationSignal.Dispatch(badgeToDisplay);
        }

        private void ShowSceneStatusAtSceneButtons(List<Model.Player.Setting.Scene> scenesToAnimate)
        {
            View.SceneButtonsAnimationCompletedSignal.AddListener(ShowNextAnimation);
            View.ShowSceneStatusChangeAnimation(scenesToAnimate);
        }

        private void ShowNextAnimation()
        {
            // The listener is removed before dispatching, so a later completion signal from
            // another animation does not advance the sequence twice.
            View.SceneButtonsAnimationCompletedSignal.RemoveListener(ShowNextAnimation);
            ShowNextMainMenuAnimationSignal.Dispatch();
        }

        private void HighlightAllScenes()
        {
            HighlightAllScenesObjects();
            // Same order as ShowAvailableBadges: the dispatch disables the buttons, then they are
            // re-enabled.
            MainMenuSubviewShownSignal.Dispatch(View.GetType());
            EnableEpisodeMap(true);
        }

        private void HandleDisableInputSignal(bool state)
        {
            View.DisableInput(state);
            _inputDisabled = state;
        }

        private void HandleShowMainMenuSignal(bool state)
        {
            // The view applies this to its grandparent object, so the whole main menu branch is
            // shown or hidden.
            View.IsActive = state;
        }

        #region Application Pause detection

        private void OnApplicationPause(bool pause)
        {
            // Only on resume (pause is false) is the post-gameplay animation sequence checked and
            // resumed.
            if (!pause)
            {
				CheckAndResumePostGameplayAnimationSequenceSignal.Dispatch ();
            }
        }

        #endregion
    }
}
