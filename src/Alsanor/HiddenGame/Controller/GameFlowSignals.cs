/*
 * Declares the StrangeIoC signal types that the game's controllers, models and views use to send
 * events to each other. Each is its own class, so it can be bound and injected by type. The
 * generic arguments fix what each dispatch carries, from nothing up to three values such as ids,
 * tasks, popup configs or callbacks. Some classes derive from another signal only to reuse its
 * payload: the context signals share HiddenBaseContext, and the TryDo family shares ITask. No
 * signal holds logic, so what a dispatch causes depends entirely on the listeners attached to that
 * type.
 */
using System;
using strange.extensions.signal.impl;
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Setup;
using Alsanor.HiddenGame.Views;
using Alsanor.HiddenGame.Views.Common;
using UnityEngine;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Characters;
using System.Collections.Generic;
using strange.extensions.mediation.impl;
using Alsanor.HiddenGame.Model.HOGame.Layout;

namespace Alsanor.HiddenGame.Controller
{
    #region Application flow

    /// <summary>
    /// Has no payload, like every parameterless signal here, so listeners learn only that it fired.
    /// </summary>
    public class StartSignal : Signal {}

    public class ExitSignal : Signal {}


    #endregion

    #region Triggers

    /// <summary>
    /// Base of the context signals; each dispatch passes the HiddenBaseContext concerned.
    /// </summary>
    public class ContextActionSignal : Signal<HiddenBaseContext>{}

    /// <summary>
    /// A subclass of its own, so start and exit can be listened to separately while both carry a
    /// HiddenBaseContext.
    /// </summary>
    public class ContextStartedSignal : ContextActionSignal { }

    public class ContextExitedSignal : ContextActionSignal { }

    //Flow
    public class TriggerSequenceFinishedSignal : Signal {}

    public class ApplicationPausedSignal : Signal {}

    public class ApplicationQuitSignal : Signal {}

    public class AwakeFromBackgroundSignal : Signal {}

    public class FinishedAwakeFromBackgroundSignal : Signal {}

    public class RefreshConfigsSignal : Signal {}

    public class TryTriggerRatingFlowSignal : Signal {}

    //Error signals
    public class ShowDiskErrorPopUpSignal : Signal<Exception> {}

    /// <summary>
    /// Carries the exception plus an Action callback for the listener to invoke, unlike
    /// ShowDiskErrorPopUpSignal, which carries only the exception.
    /// </summary>
    public class ShowStorageErrorPopupSignal : Signal<Exception, Action> {}

    //sbs
    public class ProcessSbsCommandsSignal : Signal { }


    #endregion

    #region UI


    //Loading Menu
    public class ShowLoadingMenuSignal : Signal<LoadingState> {}
    public class LoadingFadeinCompletedSignal : Signal {}
    public class LoadingFadeoutCompletedSignal : Signal {}

    //Spend item animation
    public class ShowSpendItemMenuSignal : Signal<PlayerItem, int> { }
    public class SpendItemAnimationCompletedSignal : Signal { }

    //Download Progress Bar
    public class ShowDownloadProgressSignal : Signal<float> {}

    //Reachability Popup
    public class ShowReachabilityPopupSignal : Signal<bool> {}

    //MainView
    public class LoadMainViewSignal : Signal<MainViewCommandParameters> {}
    public class CloseCurrentMainViewSignal : Signal{}
    public class CloseMainViewSignal : Signal<MainView> {}
    /// <summary>
    /// Payload is the target GameObject and a bool flag, in that order.
    /// </summary>
    public class SetUIEventStateSignal : Signal<GameObject, bool> {}

    //Generic Popup

    public class ShowGenericPopupSignal : Signal<bool, PopupConfig> {}

    //PopupThankyou
    public class ShowThankyouPopupSignal : Signal {}
    public class SetupThankyouPopupSignal: Signal<string, string> {}
    public class ThankYouSequenceFinishedSignal : Signal {}

    //Starter Pack
    public class LoadStarterPackSignal: Signal<PackConfig> {}

    //Scenes
    public class LoadMainMenuSceneSignal : Signal {}
    public class LoadGlobalMapSceneSignal: Signal {}

    #endregion

    #region Game Services

    public class TrackFunnelSignal : Signal<string, bool>{}

    public class ScheduleNotificationsSignal : Signal { }

    #endregion

    #region Audio

    public class PlaySFXSignal : Signal<string> { }

    public class PlaySFXLoopSignal : Signal<string, bool> { }

    public class PlayJingleSignal : Signal<string> { }

    public class StopAudioPlayListSignal : Signal<string> { }

    public class FadeGameAudioImmediateSignal : Signal<bool> { }

    public class FadeGameAudioSignal : Signal<bool> { }

    public class PlayEpisodeMapMusicSignal : Signal { }

    #endregion

    #region Passed Scene view

    public class ShowAvailableBadgesSignal : Signal { }

    #endregion

    #region

    /// <summary>
    /// Carries the Scene itself rather than an id, so listeners get the model object directly.
    /// </summary>
    public class ShowSceneInfoSignal : Signal<Scene> { }

    #endregion

    #region Main Menu

    public class ShowSettingsMenuSignal : Signal<bool> { }

    public class ShowEpisodeMapSignal : Signal { }

    public class SettingsMenuMoveFinishedSignal : Signal<bool> { }

    public class MoveBottomBarSignal : Signal<bool> { }

    /// <summary>
    /// Payload is a System.Type, so listeners receive a type rather than a view instance.
    /// </summary>
    public class MainMenuSubviewShownSignal : Signal<Type> { }

    public class MainMenuMediatorResetSignal : Signal {}

    #endregion

    #region Scene Flow

    public class ShowSceneDiscoveredSignal : Signal<Scene> { }

    /// <summary>
    /// Carries a whole HOGameModel rather than a single value taken from it.
    /// </summary>
    public class ShowSceneProgressAtSceneButtonSignal : Signal<HOGameModel> { }

    /// <summary>
    /// Carries a List&lt;Scene&gt;, so several scenes can be reported in one dispatch.
    /// </summary>
    public class ShowSceneStatusChangeAtSceneButtonsSignal : Signal<List<Scene>> { }

    #endregion

    #region Journal

    public class ShowBadgeEarnedAnimationSignal : Signal<int> { }

    public class ShowNewTasksInJournalSignal : Signal { }

    #endregion

    #region Navigation

    public class ShowJournalSignal : Signal<bool> { }

    public class ShowMainMenuSignal : Signal<bool> { }
    public class ShowNextMainMenuAnimationSignal : Signal { }
    public class ShowEpisodeGateSignal: Signal { }
    public class EnableEpisodeGateButtonsSignal : Signal { }


    public class DisableInputSignal : Signal<bool> { }

    #endregion

    #region CompletePuzzleGame

    public class ShowAllScenesSignal: Signal {}

    public class CheckAndResumePostGameplayAnimationSequenceSignal : Signal { }

    public class CheckToShowJournalSignal : Signal { }

    #endregion

    #region Localization

    public class SetLanguageSignal : Signal<AlsanorSystemLanguage>{}

    #endregion

    #region Support view

    public class InitSupportViewSignal : Signal { }
    public class ShowSupportViewSignal : Signal<string> { }

    #endregion

    # region Offers
    public class ShowOffersSignal : Signal { }
    #endregion

    #region Trade Badges
    /// <summary>
    /// Carries an int and two Action callbacks in that order, and the listener decides when each
    /// one is invoked.
    /// </summary>
    public class ShowTradeBadgesAnimationSignal : Signal<int, Action, Action> { }

    #endregion

    #region Episode Model

    public class SetCurrentEpisodeSignal : Signal<string> { }

    public class CurrentEpisodeWasChangedSignal: Signal<string>
    {}

    public class LoadEpisodeSignal : Signal<string>
    {}

    public class LoadEpisodeForTestingSignal : Signal<string>
    {}

    public class TryUnlockNextEpisodeSignal : Signal
    {}

    public class TryPreorderNextEpisodeSignal : Signal
    {}

    public class LoadEpisodeGateAfterEpisodeSignal : Signal<string>
    { }

    public class FinishEpisodeSignal : Signal
    {}

    #endregion

    #region Energy Recharge Model

    public class InitCheckEnergyRechargeSignal : Signal {}

    public class ModifyPlayerEnergySignal : Signal<int> {}

    #endregion

    #region Settings Model

    public class SaveSettingsSignal : Signal {}

    /// <summary>
    /// The partial name Model.Player resolves through the enclosing Alsanor.HiddenGame namespace.
    /// </summary>
    public class GameSettingsUpdatedSignal : Signal<Model.Player.GameSettings> {}

    public class ToggleMusicSignal : Signal<bool> {}

    public class ToggleSFXJingleSignal : Signal<bool> {}

    public class ToggleAllowMobileDownloadsSignal : Signal<bool> {}

    public class ToggleDebugMenuSignal : Signal<bool> { }

    public class DisableTutorialSignal : Signal { }

    public class ForceSyncCurrentSaveStateSignal : Signal {}

    #endregion

    #region Player Model

    public class SaveCurrentPlayerSignal : Signal {}

    /// <summary>
    /// Spelled out in full to name the Player type in the Progress namespace, which is distinct
    /// from the Model.Player namespace itself.
    /// </summary>
    public class PlayerUpdatedSignal : Signal<Model.Player.Progress.Player> {}

    public class SaveEpisodeProgressSignal : Signal<EpisodeProgress> { }

    public class EpisodeProgressUpdatedSignal : Signal<EpisodeProgress> { }
    #endregion

    #region HUD

    public class UpdateTopBarBadgesSignal : Signal<int> { }

    #endregion

    #region Task Model

    public class ProcessTaskSignal : Signal<ITask> {}

    #endregion

    #region Reward Model

    /// <summary>
    /// Payload is the reward list plus a bool flag, which the listener interprets.
    /// </summary>
    public class GrantRewardsSignal : Signal<List<Reward>, bool> {}

    #endregion

    #region Scene Access Model
    
    /// <summary>
    /// Takes a list, so several scene accesses are granted in one dispatch.
    /// </summary>
    public class GrantSceneAccessesSignal : Signal<List<SceneAccess>> {}

    #endregion

    #region TryDo Tasks Model

    /// <summary>
    /// Base of the TryDo family. Each subclass below carries the same ITask payload but, being its
    /// own type, is bound and injected separately, so a dispatch on one reaches only that
    /// subclass's listeners.
    /// </summary>
    public class TryDoTaskSignal : Signal<ITask> {}


    /// <summary>
    /// Has no task payload, unlike the TryDoTaskSignal subclasses around it.
    /// </summary>
    public class CanDoTryDoSignal : Signal {}

    public class TryDoFindClueInSceneTaskSignal : TryDoTaskSignal {}

    public class TryDoBadgeCostingSignal : TryDoTaskSignal {}

    public class TryDoTalkToCharacterClueTaskSignal : TryDoTaskSignal {}

    public class TryDoFindPuzzlePiecesTaskSignal : TryDoTaskSignal {}

    public class TryDoTradeBadgesTaskSignal : TryDoTaskSignal {}

    public class TryDoShowCompletedChallengeSceneSignal: TryDoTaskSignal {}

    public class TryDoShowEpisodeGateTaskSignal : TryDoTaskSignal { }

    public class TryDoGoToLatestEpisodeSignal : TryDoTaskSignal { }

    public class TryDoResetPlayerSignal: TryDoTaskSignal { }

    public class TryDoTimerTaskSignal : TryDoTaskSignal { }

    public class TryDoTimerTaskStartSignal : TryDoTaskSignal { }

    public class TryDoTimerTaskCompleteSignal : TryDoTaskSignal { }

    public class TryDoTimerClueTaskSignal : TryDoTaskSignal { }

    public class TryDoTimerGateTaskSignal : TryDoTaskSignal { }

    public class TryDoGatherYourThoughtsTaskSignal : TryDoTaskSignal { }

    public class TryDoRotatingTilesPuzzleTaskSignal : TryDoTaskSignal { }

    public class TryDoLockPickPuzzleTaskSignal : TryDoTaskSignal { }

    public class TryDoAssemblePuzzleSignal : TryDoTaskSignal { }

    public class TryDoTimingPuzzleTaskSignal : TryDoTaskSignal { }

    public class TryDoSwipePuzzleTaskSignal : TryDoTaskSignal { }

    public class TryDoFingerprintsPuzzleTaskSignal : TryDoTaskSignal { }

    public class TryDoTakeFingerprintsPuzzleTaskSignal : TryDoTaskSignal { }

    #endregion

    #region Dialogue View
    /// <summary>
    /// Has three payloads: the Dialogue, a map from string keys to CharacterData, and a list of
    /// LayerSprite.
    /// </summary>
    public class SetupDialogueViewSignal: Signal <Dialogue, Dictionary<string, CharacterData>, List <LayerSprite>> { }

    public class AddDialogueChoiceSignal : Signal<string> { }

    public class DialogueCompletedSignal : Signal { }

    public class ShowDialogueSignal : Signal { }

    #endregion

    #region PlayHO Model

    public class HOStartGameSignal : Signal {}

    public class HOEndGameSignal : Signal {}

    #endregion

    #region Scene Play

    /// <summary>
    /// Carries the Scene the listener should try to play.
    /// </summary>
    public class TryPlayHOSceneSignal: Signal<Scene> { }

    #endregion
}
