using System;
using System.Linq;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Controller.Audio;
using Alsanor.HiddenGame.Controller.BonusMissions;
using Alsanor.HiddenGame.Controller.CDNService;
using Alsanor.HiddenGame.Controller.Common;
using Alsanor.HiddenGame.Controller.Cutscenes;
using Alsanor.HiddenGame.Controller.DailyRewards;
using Alsanor.HiddenGame.Controller.Dialogues;
using Alsanor.HiddenGame.Controller.DownloadProgress;
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Controller.GatherYourThoughts;
using Alsanor.HiddenGame.Controller.HiddenDebug;
using Alsanor.HiddenGame.Controller.HO;
using Alsanor.HiddenGame.Controller.HO.EndRound;
using Alsanor.HiddenGame.Controller.ItemShop;
using Alsanor.HiddenGame.Controller.Leaderboard;
using Alsanor.HiddenGame.Controller.MainMenu;
using Alsanor.HiddenGame.Controller.Notifications;
using Alsanor.HiddenGame.Controller.Offers;
using Alsanor.HiddenGame.Controller.PlayerItemPopup;
using Alsanor.HiddenGame.Controller.Puzzles;
using Alsanor.HiddenGame.Controller.SbsCommands;
using Alsanor.HiddenGame.Controller.StarterPack;
using Alsanor.HiddenGame.Controller.Task;
using Alsanor.HiddenGame.Controller.ThankyouPopup;
using Alsanor.HiddenGame.Controller.Tutorial;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.CDNService;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Views.Common;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using UnityEngine;
using PlayerProgress = Alsanor.HiddenGame.Model.Player.Progress.Player;

namespace Alsanor.HiddenGame.Setup
{
	/// <summary>
	/// Context of the boot scene. It lives for the whole session and owns everything the scene
	/// contexts share: services, models, the shared signals and the game flow sequences.
	/// </summary>
	public class HiddenRootContext : HiddenBaseContext
	{
		// Every signal that root commands and scene views or commands share, one instance each.
		static readonly Type[] SharedSignals =
		{
			typeof(ContextStartedSignal), typeof(ContextExitedSignal), typeof(LoadMainViewSignal), typeof(CloseCurrentMainViewSignal),
			typeof(CloseMainViewSignal), typeof(SetUIEventStateSignal), typeof(ShowLoadingMenuSignal), typeof(LoadingFadeinCompletedSignal),
			typeof(LoadingFadeoutCompletedSignal), typeof(ShowGenericPopupSignal), typeof(ShowReachabilityPopupSignal), typeof(ExceptionCaughtSignal),
			typeof(ShowDiskErrorPopUpSignal), typeof(ShowStorageErrorPopupSignal), typeof(ShowSpendItemMenuSignal), typeof(SpendItemAnimationCompletedSignal),
			typeof(ApplicationPausedSignal), typeof(ApplicationQuitSignal), typeof(AwakeFromBackgroundSignal), typeof(FinishedAwakeFromBackgroundSignal),
			typeof(TriggerSequenceFinishedSignal), typeof(RefreshConfigsSignal), typeof(ProcessSbsCommandsSignal), typeof(ScheduleNotificationsSignal),
			typeof(TrackFunnelSignal), typeof(LoadEpisodeSignal), typeof(LoadEpisodeForTestingSignal), typeof(CurrentEpisodeWasChangedSignal),
			typeof(AddPostStoryTasksSignal), typeof(FinishEpisodeSignal), typeof(LoadMainMenuSceneSignal), typeof(LoadGlobalMapSceneSignal),
			typeof(LoadEpisodeGateAfterEpisodeSignal), typeof(ShowEpisodeGateSignal), typeof(EnableEpisodeGateButtonsSignal), typeof(ShowDownloadProgressSignal),
			typeof(ShowThankyouPopupSignal), typeof(SetupThankyouPopupSignal), typeof(ThankYouSequenceFinishedSignal), typeof(ShowOffersSignal),
			typeof(LoadStarterPackSignal), typeof(ShowStarterPackSignal), typeof(ShowStarterPackIconSignal), typeof(SaveCurrentPlayerSignal),
			typeof(PlayerUpdatedSignal), typeof(SaveEpisodeProgressSignal), typeof(EpisodeProgressUpdatedSignal), typeof(SaveSettingsSignal),
			typeof(GameSettingsUpdatedSignal), typeof(ForceSyncCurrentSaveStateSignal), typeof(InitCheckEnergyRechargeSignal), typeof(ModifyPlayerEnergySignal),
			typeof(GrantRewardsSignal), typeof(GrantSceneAccessesSignal), typeof(AddMasteryToSceneProgressSignal), typeof(ToggleMusicSignal),
			typeof(ToggleSFXJingleSignal), typeof(ToggleAllowMobileDownloadsSignal), typeof(ToggleDebugMenuSignal), typeof(PlaySFXSignal),
			typeof(PlaySFXLoopSignal), typeof(PlayJingleSignal), typeof(StopAudioPlayListSignal), typeof(FadeGameAudioSignal),
			typeof(FadeGameAudioImmediateSignal), typeof(PlayEpisodeMapMusicSignal), typeof(BuyItemsSignal), typeof(BuyItemsSuccessSignal),
			typeof(PurchaseSignal), typeof(TransactionSucceededSignal), typeof(TransactionFailedSignal), typeof(TransactionDeferredSignal),
			typeof(TransactionCancelledSignal), typeof(ReinitializeStoreSignal), typeof(StoreProductsLoadedSignal), typeof(LoadStoreProductsFailedSignal),
			typeof(CloseShopSignal), typeof(ShowItemShopSignal), typeof(SetupItemShopSignal), typeof(ShowOutOfItemSignal),
			typeof(ShowPlayerItemPopupSignal), typeof(SetupPlayerItemPopupViewSignal), typeof(HidePlayerItemPopupSignal), typeof(TriggerDailyRewardSignal),
			typeof(CloseDailyRewardPopupSignal), typeof(SetFreeGiftSceneSignal), typeof(ShowSettingsMenuSignal), typeof(SettingsMenuMoveFinishedSignal),
			typeof(ShowSupportViewSignal), typeof(ShowMainMenuSignal), typeof(DisableInputSignal), typeof(MoveBottomBarSignal),
			typeof(MainMenuMediatorResetSignal), typeof(ShowNextMainMenuAnimationSignal), typeof(CheckAndResumePostGameplayAnimationSequenceSignal), typeof(ShowJournalSignal),
			typeof(ShowNewTasksInJournalSignal), typeof(ShowAvailableBadgesSignal), typeof(ShowAllScenesSignal), typeof(UpdateTopBarBadgesSignal),
			typeof(ShowSceneDiscoveredSignal), typeof(ShowSceneProgressAtSceneButtonSignal), typeof(ShowSceneStatusChangeAtSceneButtonsSignal), typeof(ShowTradeBadgesAnimationSignal),
			typeof(ProcessTaskSignal), typeof(CanDoTryDoSignal), typeof(TryPlayHOSceneSignal), typeof(ReplayHOSceneSignal),
			typeof(HOStartGameSignal), typeof(HOEndGameSignal), typeof(HOQuitSignal), typeof(DialogueCompletedSignal),
			typeof(StartPuzzleSignal), typeof(EndPuzzleSignal), typeof(QuitPuzzleSignal), typeof(StartPuzzleMusicSignal),
			typeof(ShowPuzzleTutorialSignal), typeof(PuzzleTutorialCompletedSignal), typeof(GatherYourThoughtsStartGameSignal), typeof(GatherYourThoughtsEndGameSignal),
			typeof(TryDoTutorialStepSignal), typeof(TryDoEpisodeGateFreeGiftTutorialSignal), typeof(ShowTutorialStepSignal), typeof(TutorialStepPerformedSignal),
			typeof(TryDoFindClueInSceneTaskSignal), typeof(TryDoFindFilePartInSceneTaskSignal), typeof(TryDoMasterEpisodeTaskSignal), typeof(TryDoFindPuzzlePiecesTaskSignal),
			typeof(TryDoBadgeCostingSignal), typeof(TryDoTalkToCharacterClueTaskSignal), typeof(TryDoTradeBadgesTaskSignal), typeof(TryDoTimerClueTaskSignal),
			typeof(TryDoTimerTaskStartSignal), typeof(TryDoTimerTaskCompleteSignal), typeof(TryDoGatherYourThoughtsTaskSignal), typeof(TryDoAssemblePuzzleSignal),
			typeof(TryDoLockPickPuzzleTaskSignal), typeof(TryDoRotatingTilesPuzzleTaskSignal), typeof(TryDoTimingPuzzleTaskSignal), typeof(TryDoSwipePuzzleTaskSignal),
			typeof(TryDoFingerprintsPuzzleTaskSignal), typeof(TryDoTakeFingerprintsPuzzleTaskSignal), typeof(TryDoShowEpisodeGateTaskSignal), typeof(TryDoGoToLatestEpisodeSignal),
			typeof(TryDoResetPlayerSignal), typeof(TryDoShowCompletedChallengeSceneSignal),
		};

		// The cutscene, dialogue and task state steps around a task's gameplay: a cutscene can
		// belong to each of the four task states.
		static readonly Type[] StartDialogue =
		{
			typeof(ShowTaskCutsceneCommand), typeof(BaseShowDialogueCommand), typeof(AdvanceTaskStateCommand), typeof(ShowTaskCutsceneCommand),
		};

		static readonly Type[] CompleteDialogue =
		{
			typeof(AdvanceTaskStateCommand), typeof(ShowTaskCutsceneCommand), typeof(BaseShowDialogueCommand), typeof(AdvanceTaskStateCommand),
			typeof(ShowTaskCutsceneCommand),
		};

		// A won round's scores and mastery are saved before the end-round screen shows them.
		static readonly Type[] HORound =
		{
			typeof(PlayHOMusicCommand), typeof(HOPlayGameCommand), typeof(SaveEpisodeProgressSequenceCommand),
			typeof(UpdateScoreLeaderboardCommand),
		};

		// A task that starts at once, the end of the story or the end of the bonus tasks each take
		// over from here.
		static readonly Type[] AfterTaskCompleted =
		{
			typeof(ProcessNewTaskImmediateCommand), typeof(CheckEpisodeEndCommand), typeof(CheckEpisodeBonusTasksCompletedCommand),
		};

		// Each animation waits for the main menu to report it finished. The journal offers the opened tasks and the
		// input comes back with the last ones, so what a sequence loads over the main menu comes before them.
		static readonly Type[] MainMenuAnimations =
		{
			typeof(StartMainMenuAnimationsSequenceCommand), typeof(ShowSceneProgressCommand), typeof(ShowSceneStatusChangeCommand),
			typeof(ShowRecentlyDiscoveredSceneCommand), typeof(ShowRecentlyUnlockedTasksCommand), typeof(CheckToShowJournalCommand),
			typeof(EnableMainMenuInputCommand),
		};

		// A tutorial step that is shown and performed ends the sequence unless it continues it.
		static readonly Type[] MainMenuTutorials =
		{
			typeof(CheckGameLoopTutorialCommand), typeof(CheckBadgeTaskTutorialCommand), typeof(CheckTimerTaskStartTutorialCommand),
			typeof(CheckTimerTaskSkipTutorialCommand), typeof(CheckToShowTutorialEpisodeGateCommand),
		};

		public HiddenRootContext()
		{
		}

		public HiddenRootContext(MonoBehaviour view, bool autoStartup) : base(view, autoStartup)
		{
		}

		/// <summary>
		/// None: a replacing load closes views until only the root is left.
		/// </summary>
		public override MainView MainView { get { return MainView.None; } }

		public override bool FadeInOnStart { get { return false; } }
		public override bool FadeOutOnExit { get { return false; } }

		/// <summary>
		/// The loading menu and the popups of the root must keep their input whatever loads above.
		/// </summary>
		public override bool StayOnTop { get { return true; } }

		protected override void mapBindings()
		{
			base.mapBindings();
			// The start scene is loaded once the root itself has started, so every scene after it
			// finds the root's view started on the stack.
			commandBinder.GetBinding<StartSignal>().To<LoadStartSceneCommand>();
		}

		protected override void BootstrapModels()
		{
			injectionBinder.Bind<UIFlowModel>().ToSingleton().CrossContext();
			injectionBinder.Bind<GameState>().ToSingleton().CrossContext();
			// Player and GameSettings are bound by InitPlayerCommand and InitGameSettingsCommand.
		}

		protected override void BootstrapServices()
		{
			HiddenRootContextView view = ContextViewGO.GetComponent<HiddenRootContextView>();
			injectionBinder.Bind<ITrackingService>().ToValue(view.TrackingService).CrossContext();
			injectionBinder.Bind<ITickService>().ToValue(view.TickService).CrossContext();
			injectionBinder.Bind<IMemoryManager>().ToValue(view.MemoryManager).CrossContext();
			injectionBinder.Bind<ISbsCoreService>().ToValue(view.SbsCoreService).CrossContext();
			injectionBinder.Bind<ITimeService>().ToValue(view.TimeService).CrossContext();

			injectionBinder.Bind<IStorageService>().To<SbsStorageService>().ToSingleton().CrossContext();
			injectionBinder.Bind<ILoaderService>().To<LoaderService>().ToSingleton().CrossContext();
			injectionBinder.Bind<IConfigService>().To<ConfigService>().ToSingleton().CrossContext();
			injectionBinder.Bind<IPaymentService>().To<PaymentService>().ToSingleton().CrossContext();
			injectionBinder.Bind<IEpisodeManager>().To<EpisodeManager>().ToSingleton().CrossContext();
			// Downloaded content comes in the format chosen for this screen.
			injectionBinder.Bind<AAContentManager>().ToValue(new AAContentManager(SbsConstants.SBS_ENVIRONMENT_ID, AssetFormats.LaterFormat.ToString())).CrossContext();
			injectionBinder.Bind<GenericConfigurationManager>().ToSingleton().CrossContext();
			injectionBinder.Bind<EpisodeGateConfigManager>().ToSingleton().CrossContext();
			injectionBinder.Bind<TutorialConfigManager>().ToSingleton().CrossContext();
			injectionBinder.Bind<TimerPriceConfigManager>().ToSingleton().CrossContext();
			injectionBinder.Bind<FeatureABTestConfigManager>().ToSingleton().CrossContext();
			injectionBinder.Bind<DailyRewardsConfigManager>().ToSingleton().CrossContext();
			injectionBinder.Bind<BonusTasksConfigManager>().ToSingleton().CrossContext();
			injectionBinder.Bind<ChallengeConfigManager>().ToSingleton().CrossContext();
			injectionBinder.Bind<EpisodeMasteryConfigManager>().ToSingleton().CrossContext();
			injectionBinder.Bind<TaskOverridesConfigManager>().ToSingleton().CrossContext();
			injectionBinder.Bind<HOBonusSettingsManager>().ToSingleton().CrossContext();
			// The starter pack mediators ask it for the time left of an offer.
			injectionBinder.Bind<ShowOffersCommand>().CrossContext();

			view.ApplicationPaused += HandleApplicationPaused;
			view.ApplicationQuit += HandleApplicationQuit;
		}

		protected override void BootstrapSignals()
		{
			foreach (Type signal in SharedSignals)
			{
				injectionBinder.Bind(signal).ToSingleton().CrossContext();
			}

			// ProcessTaskCommand dispatches the signal bound under the task's type.
			BindTaskSignal<FindClueInSceneTask, TryDoFindClueInSceneTaskSignal>();
			BindTaskSignal<FindFilePartInSceneTask, TryDoFindFilePartInSceneTaskSignal>();
			BindTaskSignal<MasterSceneTask, TryDoMasterEpisodeTaskSignal>();
			BindTaskSignal<FindPuzzlePiecesTask, TryDoFindPuzzlePiecesTaskSignal>();
			BindTaskSignal<ExamineClueTask, TryDoBadgeCostingSignal>();
			BindTaskSignal<CinematicTask, TryDoBadgeCostingSignal>();
			BindTaskSignal<TalkToCharacterTask, TryDoTalkToCharacterClueTaskSignal>();
			BindTaskSignal<TradeBadgesTask, TryDoTradeBadgesTaskSignal>();
			BindTaskSignal<TimerClueTask, TryDoTimerClueTaskSignal>();
			BindTaskSignal<GatherYourThoughtsTask, TryDoGatherYourThoughtsTaskSignal>();
			BindTaskSignal<AssemblePuzzleTask, TryDoAssemblePuzzleSignal>();
			BindTaskSignal<LockPickPuzzleTask, TryDoLockPickPuzzleTaskSignal>();
			BindTaskSignal<RotatingTilesPuzzleTask, TryDoRotatingTilesPuzzleTaskSignal>();
			BindTaskSignal<TimingPuzzleTask, TryDoTimingPuzzleTaskSignal>();
			BindTaskSignal<SwipePuzzleTask, TryDoSwipePuzzleTaskSignal>();
			BindTaskSignal<FingerprintsPuzzleTask, TryDoFingerprintsPuzzleTaskSignal>();
			BindTaskSignal<TakeFingerprintsPuzzleTask, TryDoTakeFingerprintsPuzzleTaskSignal>();
			BindTaskSignal<ShowEpisodeGateTask, TryDoShowEpisodeGateTaskSignal>();
			BindTaskSignal<GoToLatestEpisodeTask, TryDoGoToLatestEpisodeSignal>();
			BindTaskSignal<ResetPlayerTask, TryDoResetPlayerSignal>();
			BindTaskSignal<ShowChallengeRewardSceneTask, TryDoShowCompletedChallengeSceneSignal>();
		}

		protected override void BootstrapViews()
		{
			mediationBinder.Bind<LoadingMenuView>().To<LoadingMenuMediator>();
			mediationBinder.Bind<GenericPopupView>().To<PopupMediator>();
			mediationBinder.Bind<ErrorPopup>().To<ErrorPopupMediator>();
			mediationBinder.Bind<SpendItemView>().To<SpendItemMediator>();
		}

		protected override void BootstrapCommands()
		{
			// The player and the settings come first, and everything after them may inject them.
			// The configs are applied before SetDefaultCashCommand reads the default cash, and it
			// needs the session count before it is raised. A required update shows its popup and
			// ends the start there.
			commandBinder.Bind<StartSignal>()
				.To<InjectGameStateCommand>()
				.To<InitGameSettingsCommand>()
				.To<InitPlayerCommand>()
				.To<InitGlobalProgressCommand>()
				.To<AssignInjectionsToServicesCommand>()
				.To<RefreshConfigsCommand>()
				.To<AddMissingCrashMarkerCommand>()
				.To<SetDefaultCashCommand>()
				.To<UpdateSessionDataForRatingFilterCommand>()
				.To<ApplyGameSettingsCommand>()
				.To<InitCheckEnergyRechargeCommand>()
				.To<ResetAppIconBadgeCommand>()
				.To<ClearAllNotificationsCommand>()
				.To<CheckForCheatersCommand>()
				.To<CheckForForceUpdateCommand>()
				.To<StopSequenceIfForceUpdateAvailableCommand>()
				.InSequence();

			BindGameFlowCommands();
			BindApplicationCommands();
			BindPlayerCommands();
			BindAudioCommands();
			BindShopCommands();
			BindTaskCommands();
			BindTutorialCommands();
		}

		void BindGameFlowCommands()
		{
			commandBinder.Bind<LoadMainViewSignal>().To<LoadMainViewCommand>();
			commandBinder.Bind<CloseCurrentMainViewSignal>().To<CloseCurrentMainViewCommand>();
			commandBinder.Bind<CloseMainViewSignal>().To<CloseMainViewCommand>();
			commandBinder.Bind<SetUIEventStateSignal>().To<SetUIEventStateCommand>();
			commandBinder.Bind<LoadMainMenuSceneSignal>().To<LoadMainMenuSceneCommand>();
			commandBinder.Bind<LoadGlobalMapSceneSignal>().To<LoadGlobalMapSceneCommand>();
			commandBinder.Bind<ShowEpisodeGateSignal>().To<ShowEpisodeGateCommand>();
			commandBinder.Bind<ShowDownloadProgressSignal>().To<ShowDownloadProgressCommand>();

			// The episode is checked, downloaded and made current before the main menu shows it; the
			// assets finished episodes no longer need are deleted then. The map then shows what is new,
			// such as the post-story tasks of a finished episode.
			commandBinder.Bind<LoadEpisodeSignal>()
				.To<CheckEpisodeForAppUpdate>()
				.To<DownloadEpisodeCommand>()
				.To<SetCurrentEpisodeCommand>()
				.To<DeleteAssetsOfFinishedEpisodesCommand>()
				.To<InitAudioCommand>()
				.To<LoadMainMenuSceneCommand>()
				.ToCommands(MainMenuAnimations)
				.To<CheckDailyRewardCommand>()
				.ToCommands(MainMenuTutorials)
				.InSequence();
			// Test scenes finish this sequence with their own command.
			commandBinder.Bind<LoadEpisodeForTestingSignal>()
				.To<SetCurrentEpisodeCommand>()
				.To<InitAudioCommand>()
				.InSequence();
			// The gate after an episode is that episode's gate, so the episode becomes current.
			commandBinder.Bind<LoadEpisodeGateAfterEpisodeSignal>()
				.To<SetCurrentEpisodeCommand>()
				.To<LoadEpisodeGateSceneCommand>()
				.InSequence();
			commandBinder.Bind<AddPostStoryTasksSignal>().To<AddPostStoryTasksWithInjectedEpisodeCommand>();
			// A finished episode saves its new post-story tasks and shows them on the map with the last
			// round's progress, then the thank-you popup after the last episode, otherwise the trailer
			// of the next episode and its gate.
			commandBinder.Bind<FinishEpisodeSignal>()
				.To<FinishEpisodeCommand>()
				.To<AddPostStoryTasksCommand>()
				.To<SaveEpisodeProgressSequenceCommand>()
				.To<TriggerShowMainMenuCommand>()
				.ToCommands(MainMenuAnimations)
				.To<CheckEndOfContentCommand>()
				.To<CheckToShowTrailerCommand>()
				.To<ShowTrailerCommand>()
				.To<ShowEpisodeGateCommand>()
				.InSequence();
			commandBinder.Bind<CheckAndResumePostGameplayAnimationSequenceSignal>()
				.To<CheckAndResumePostGameplayAnimationSequenceCommand>()
				.ToCommands(MainMenuAnimations)
				.InSequence();
			commandBinder.Bind<ShowThankyouPopupSignal>().To<ShowThankyouPopupCommand>();
			commandBinder.Bind<ShowOffersSignal>().To<ShowOffersCommand>();
			commandBinder.Bind<LoadStarterPackSignal>().To<ShowStarterPackCommand>();
			commandBinder.Bind<TriggerDailyRewardSignal>()
				.To<CheckShowNewEnergyBarExtensionItemCommand>()
				.To<LoadDailyRewardSceneCommand>()
				.InSequence();
		}

		void BindApplicationCommands()
		{
			commandBinder.Bind<ApplicationPausedSignal>()
				.To<PersistSessionEndCommand>()
				.To<DispatchSignalCommand<ScheduleNotificationsSignal>>()
				.InSequence();
			commandBinder.Bind<ApplicationQuitSignal>().To<PersistSessionEndCommand>();
			// Coming back starts a new session; the main menu then checks the daily reward.
			commandBinder.Bind<AwakeFromBackgroundSignal>()
				.To<ResetAppIconBadgeCommand>()
				.To<ClearAllNotificationsCommand>()
				.To<UpdateSessionDataForRatingFilterCommand>()
				.To<CheckForCheatersCommand>()
				.To<DispatchSignalCommand<FinishedAwakeFromBackgroundSignal>>()
				.InSequence();
			// The next episode notification cancels the others, so it is scheduled last.
			commandBinder.Bind<ScheduleNotificationsSignal>()
				.To<ClearAllNotificationsCommand>()
				.To<ScheduleEnergyFullNotificationCommand>()
				.To<ScheduleTimerTaskNotificationCommand>()
				.To<ScheduleDailyRewardNotificationCommand>()
				.To<ScheduleRetentionNotificationCommand>()
				.To<ScheduleNextEpisodeNotificationCommand>()
				.To<SchedulePendingNotifications>()
				.InSequence();
			commandBinder.Bind<RefreshConfigsSignal>().To<RefreshConfigsCommand>();
			commandBinder.Bind<ProcessSbsCommandsSignal>()
				.To<UpdateSbsCommandListCommand>()
				.To<ProcessSbsCommandsForPlayerItemsCommand>()
				.To<ProcessSetEpisodeSbsCommand>()
				.InSequence();
			commandBinder.Bind<TrackFunnelSignal>().To<TrackFunnelCommand>();
			commandBinder.Bind<ShowDiskErrorPopUpSignal>().To<ShowDiskIOErrorPopupCommand>();
			commandBinder.Bind<ShowStorageErrorPopupSignal>().To<ShowStorageErrorPopupCommand>();
		}

		void BindPlayerCommands()
		{
			commandBinder.Bind<SaveCurrentPlayerSignal>().To<SaveCurrentPlayerCommand>();
			commandBinder.Bind<SaveSettingsSignal>().To<SaveSettingsCommand>();
			commandBinder.Bind<SaveEpisodeProgressSignal>().To<SaveEpisodeProgressSignalCommand>();
			commandBinder.Bind<ForceSyncCurrentSaveStateSignal>().To<ForceSyncCurrentSaveStateCommand>();
			commandBinder.Bind<ModifyPlayerEnergySignal>().To<ModifyPlayerEnergyCommand>();
			commandBinder.Bind<InitCheckEnergyRechargeSignal>().To<InitCheckEnergyRechargeCommand>();
			commandBinder.Bind<GrantRewardsSignal>().To<GrantRewardsCommand>();
			commandBinder.Bind<GrantSceneAccessesSignal>().To<GrantSceneAccessesCommand>();
			commandBinder.Bind<AddMasteryToSceneProgressSignal>().To<AddMasteryToSceneProgressCommand>();
			commandBinder.Bind<ToggleDebugMenuSignal>().To<ToggleDebugMenuCommand>();
			commandBinder.Bind<ToggleAllowMobileDownloadsSignal>().To<ToggleAllowMobileDownloadsCommand>();
			commandBinder.Bind<UpdateLocalisationSignal>().To<UpdateLocalisationCommand>();
		}

		void BindAudioCommands()
		{
			commandBinder.Bind<ToggleMusicSignal>().To<ToggleMusicCommand>();
			commandBinder.Bind<ToggleSFXJingleSignal>().To<ToggleSFXJingleCommand>();
			commandBinder.Bind<PlaySFXSignal>().To<PlaySFXCommand>();
			commandBinder.Bind<PlaySFXLoopSignal>().To<PlaySFXLoopCommand>();
			commandBinder.Bind<PlayJingleSignal>().To<PlayJingleCommand>();
			commandBinder.Bind<StopAudioPlayListSignal>().To<StopAudioPlaylistCommand>();
			commandBinder.Bind<FadeGameAudioSignal>().To<FadeGameAudioCommand>();
			commandBinder.Bind<FadeGameAudioImmediateSignal>().To<FadeGameAudioImmediateCommand>();
		}

		void BindShopCommands()
		{
			commandBinder.Bind<PurchaseSignal>().To<PurchaseCommand>();
			commandBinder.Bind<BuyItemsSignal>().To<BuyItemsCommand>();
			commandBinder.Bind<ReinitializeStoreSignal>().To<ReinitializeStoreCommand>();
			commandBinder.Bind<ShowItemShopSignal>().To<ShowItemShopCommand>();
			commandBinder.Bind<ShowOutOfItemSignal>().To<ShowOutOfItemCommand>();
			commandBinder.Bind<ShowPlayerItemPopupSignal>().To<ShowPlayerItemPopupCommand>();
		}

		void BindTaskCommands()
		{
			// The tutorial step waiting for a journal click is performed by starting the task; the later
			// steps go first, so the step that click leads to (a timer's skip after its start) stays shown.
			commandBinder.Bind<ProcessTaskSignal>()
				.To<ProcessTaskCommand>()
				.To<TriggerTimerTaskSkipTutorialCompletedCommand>()
				.To<TriggerTimerTaskStartTutorialCompletedCommand>()
				.To<TriggerBadgeTaskTutorialCompletedCommand>();

			// Free play: the first three commands pay and load the scene, as in every HO task.
			commandBinder.Bind<TryPlayHOSceneSignal>()
				.To<TryPlayHOSceneCommand>()
				.To<TriggerCanDoTryDoAndPlaySpendItemAnimationCommand>()
				.To<LoadHOSceneCommand>()
				.ToCommands(HORound)
				.To<HOShowEndRoundCommand>()
				.To<DestroyHOSceneBundleForLowRamDevicesCommand>()
				.To<ProcessNewTaskImmediateCommand>()
				.To<TriggerShowMainMenuCommand>()
				.To<TryTriggerRatingFlowCommand>()
				.ToCommands(MainMenuAnimations)
				.ToCommands(MainMenuTutorials)
				.InSequence();

			BindHOTask<TryDoFindClueInSceneTaskSignal, TryDoFindClueInSceneTaskCommand>();
			BindHOTask<TryDoFindFilePartInSceneTaskSignal, TryDoFindFilePartInSceneTaskCommand>();

			// Grinding tasks play free HO rounds; their progress comes from the rounds.
			BindHORoundTask<TryDoMasterEpisodeTaskSignal, TryDoMasterEpisodeTaskCommand>();
			// A piece hunt has no scene of its own (the bonus ones): the map then shows every scene.
			BindHORoundTask<TryDoFindPuzzlePiecesTaskSignal, TryDoFindFilePartInSceneTaskCommand>();

			BindStoryTask<TryDoBadgeCostingSignal>();
			BindStoryTask<TryDoTalkToCharacterClueTaskSignal>();

			commandBinder.Bind<TryDoTradeBadgesTaskSignal>()
				.To<TryDoTradeBadgesTaskCommand>()
				.To<CheckEpisodeBonusTasksCompletedCommand>()
				.ToCommands(MainMenuAnimations)
				.InSequence();

			// A timer task starts its timer on the first try and completes on the next one; the
			// completing command has already set the state to before the complete dialogue.
			commandBinder.Bind<TryDoTimerClueTaskSignal>().To<TryDoTimerTaskCommand>();
			// The started timer is saved, and the journal shows it running with the tasks it opens.
			commandBinder.Bind<TryDoTimerTaskStartSignal>()
				.To<TryDoTimerTaskStartCommand>()
				.To<SaveEpisodeProgressSequenceCommand>()
				.To<TryTriggerNotificationsPopupCommand>()
				.InSequence();
			commandBinder.Bind<TryDoTimerTaskCompleteSignal>()
				.To<TryDoTimerTaskCompletedCommand>()
				.ToCommands(CompleteDialogue.Skip(1))
				.To<CompleteTaskCommand>()
				.ToCommands(AfterTaskCompleted)
				.To<TriggerShowMainMenuCommand>()
				.To<TryTriggerRatingFlowCommand>()
				.ToCommands(MainMenuAnimations)
				.ToCommands(MainMenuTutorials)
				.InSequence();

			commandBinder.Bind<TryDoGatherYourThoughtsTaskSignal>()
				.To<TryDoGatherYourThoughtsTaskCommand>()
				.ToCommands(StartDialogue)
				.To<GatherYourThoughtsPlayGameCommand>()
				.ToCommands(CompleteDialogue)
				.To<CompleteTaskCommand>()
				.ToCommands(AfterTaskCompleted)
				.To<TriggerShowMainMenuCommand>()
				.To<TryTriggerRatingFlowCommand>()
				.ToCommands(MainMenuAnimations)
				.ToCommands(MainMenuTutorials)
				.InSequence();

			BindPuzzleTask<TryDoAssemblePuzzleSignal, DoAssemblePuzzleTaskCommand>();
			BindPuzzleTask<TryDoLockPickPuzzleTaskSignal, DoLockPickPuzzleTaskCommand>();
			BindPuzzleTask<TryDoRotatingTilesPuzzleTaskSignal, DoRotatingTilesPuzzleTaskCommand>();
			BindPuzzleTask<TryDoTimingPuzzleTaskSignal, DoTimingPuzzleTaskCommand>();
			BindPuzzleTask<TryDoSwipePuzzleTaskSignal, DoSwipePuzzleTaskCommand>();
			BindPuzzleTask<TryDoFingerprintsPuzzleTaskSignal, DoFingerprintsPuzzleTaskCommand>();
			BindPuzzleTask<TryDoTakeFingerprintsPuzzleTaskSignal, DoTakeFingerprintsPuzzleTaskCommand>();

			commandBinder.Bind<TryDoShowEpisodeGateTaskSignal>().To<ShowEpisodeGateCommand>();
			commandBinder.Bind<TryDoResetPlayerSignal>().To<TryResetPlayerCommand>();
			commandBinder.Bind<TryDoGoToLatestEpisodeSignal>().To<GoToLatestEpisodeCommand>();
		}

		void BindTutorialCommands()
		{
			commandBinder.Bind<TryDoTutorialStepSignal>().To<ShowTutorialUICommand>();
			commandBinder.Bind<TryDoEpisodeGateFreeGiftTutorialSignal>().To<ShowFreeGiftEpisodeGateCommand>();
		}

		/// <summary>
		/// A story task with a hidden-object round: the start dialogue plays over the loaded scene
		/// and the completion shows the end-round view.
		/// </summary>
		void BindHOTask<TSignal, TTryDoCommand>() where TSignal : TryDoTaskSignal where TTryDoCommand : ICommand
		{
			commandBinder.Bind<TSignal>()
				.To<TTryDoCommand>()
				.To<TriggerCanDoTryDoAndPlaySpendItemAnimationCommand>()
				.To<LoadHOSceneCommand>()
				.ToCommands(StartDialogue)
				.ToCommands(HORound)
				.ToCommands(CompleteDialogue)
				.To<CompleteTaskCommand>()
				.To<DestroyHOSceneBundleForLowRamDevicesCommand>()
				.ToCommands(AfterTaskCompleted)
				.To<TriggerShowMainMenuCommand>()
				.To<TryTriggerRatingFlowCommand>()
				.ToCommands(MainMenuAnimations)
				.ToCommands(MainMenuTutorials)
				.InSequence();
		}

		void BindHORoundTask<TSignal, TTryDoCommand>() where TSignal : TryDoTaskSignal where TTryDoCommand : ICommand
		{
			commandBinder.Bind<TSignal>()
				.To<TTryDoCommand>()
				.To<TriggerCanDoTryDoAndPlaySpendItemAnimationCommand>()
				.To<LoadHOSceneCommand>()
				.ToCommands(HORound)
				.To<HOShowEndRoundCommand>()
				.To<DestroyHOSceneBundleForLowRamDevicesCommand>()
				.ToCommands(AfterTaskCompleted)
				.To<TriggerShowMainMenuCommand>()
				.To<TryTriggerRatingFlowCommand>()
				.ToCommands(MainMenuAnimations)
				.ToCommands(MainMenuTutorials)
				.InSequence();
		}

		/// <summary>
		/// A task told by cutscenes and dialogues over the main menu, paid with badges.
		/// </summary>
		void BindStoryTask<TSignal>() where TSignal : TryDoTaskSignal
		{
			commandBinder.Bind<TSignal>()
				.To<TryDoBadgeCostingTaskCommand>()
				.To<TriggerCanDoTryDoAndPlaySpendItemAnimationCommand>()
				.ToCommands(StartDialogue)
				.ToCommands(CompleteDialogue)
				.To<CompleteTaskCommand>()
				.ToCommands(AfterTaskCompleted)
				.To<TriggerShowMainMenuCommand>()
				.To<TryTriggerRatingFlowCommand>()
				.ToCommands(MainMenuAnimations)
				.ToCommands(MainMenuTutorials)
				.InSequence();
		}

		/// <summary>
		/// The first three commands pay and load the puzzle scene; the start dialogue plays over it
		/// before the puzzle tutorial reveals the puzzle.
		/// </summary>
		void BindPuzzleTask<TSignal, TDoCommand>() where TSignal : TryDoTaskSignal where TDoCommand : DoBasePuzzleTaskCommand
		{
			commandBinder.Bind<TSignal>()
				.To<TryDoBadgeCostingTaskCommand>()
				.To<TriggerCanDoTryDoAndPlaySpendItemAnimationCommand>()
				.To<TDoCommand>()
				.ToCommands(StartDialogue)
				.To<ShowPuzzleTutorialCommand>()
				.To<PuzzlePlayMusicCommand>()
				.To<PuzzlePlayGameCommand>()
				.ToCommands(CompleteDialogue)
				.To<CompleteTaskCommand>()
				.ToCommands(AfterTaskCompleted)
				.To<TriggerShowMainMenuCommand>()
				.To<TryTriggerRatingFlowAfterPuzzleCommand>()
				.ToCommands(MainMenuAnimations)
				.ToCommands(MainMenuTutorials)
				.InSequence();
		}

		void BindTaskSignal<TTask, TSignal>() where TTask : ITask where TSignal : TryDoTaskSignal
		{
			injectionBinder.Bind<TryDoTaskSignal>().ToValue(injectionBinder.GetInstance<TSignal>()).ToName(typeof(TTask));
		}

		void HandleApplicationPaused(bool paused)
		{
			// Before the start sequence has bound the player there is nothing to save or schedule.
			if (injectionBinder.GetBinding<PlayerProgress>() == null)
			{
				return;
			}
			if (paused)
			{
				injectionBinder.GetInstance<ApplicationPausedSignal>().Dispatch();
			}
			else
			{
				injectionBinder.GetInstance<AwakeFromBackgroundSignal>().Dispatch();
			}
		}

		void HandleApplicationQuit()
		{
			if (injectionBinder.GetBinding<PlayerProgress>() != null)
			{
				injectionBinder.GetInstance<ApplicationQuitSignal>().Dispatch();
			}
		}
	}
}
