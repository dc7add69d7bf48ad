/*
 * Main menu scene context. On StartSignal it runs music, config fetch, a forced-update check, the
 * next-episode download and offers, one after another. Returning from background runs two daily
 * reward checks in order. The reset and debug signals chain into reloading episode content, and
 * single signals map to journal, language, music, support and tutorial commands. It pairs thirteen
 * menu views with mediators and binds six signals as singletons, one of them shared across
 * contexts.
 */
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Controller.Puzzles;
using UnityEngine;
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Views.MainMenu;
using Alsanor.HiddenGame.Views.Tutorial;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Controller.Common;
using Alsanor.HiddenGame.Controller.MainMenu;
using Alsanor.HiddenGame.Controller.CDNService;
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Controller.DailyRewards;
using Alsanor.HiddenGame.Views.RatingFilter;
using Alsanor.HiddenGame.Controller.Puzzles.Timing;
using Alsanor.HiddenGame.Views.Puzzle;
using Alsanor.HiddenGame.Views.Puzzle.Timing;
using Alsanor.HiddenGame.Controller.Audio;
using Alsanor.HiddenGame.Views.StarterPack;
using Alsanor.HiddenGame.Model.Puzzle;
using Alsanor.HiddenGame.Views.PlayerItemPopup;
using Alsanor.HiddenGame.Views.SceneInfo;
using strange.extensions.command.api;
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Controller.Offers;
using Alsanor.HiddenGame.Controller.HiddenDebug;
using Alsanor.HiddenGame.Controller.Tutorial;
using Alsanor.HiddenGame.Controller.StartScene;
using strange.extensions.context.impl;
using Alsanor.HiddenGame.Views.ItemShop;

namespace Alsanor.HiddenGame.Setup
{
	public class MainMenuContext : HiddenBaseContext
	{
		public MainMenuContext()
		{
		}

		public MainMenuContext(MonoBehaviour view, bool autoStartup) : base(view, autoStartup)
		{
		}

		public override MainView MainView{ get {return MainView.MainMenuScene;} }

		public override bool FadeInOnStart { get {return true;} }
		public override bool FadeOutOnExit { get {return true;} }

		protected override void BootstrapCommands()
		{
			// InSequence makes each command wait until the one before it finishes, including any
			// command retained for async work. So configs are fetched before the force-update
			// check, and the episode download comes before offers.
			commandBinder.Bind<StartSignal>()
				.To<PlayEpisodeMapMusicCommand>()
				.To<FetchConfigsCommand>()
				.To<CheckForForceUpdateCommand>()
				.To<DownloadNextEpisodeCommand>()
				.To<ShowOffersCommand>()
				.InSequence();

			// CheckDailyRewardWhenComingFromBackground always finishes before
			// CheckDailyRewardCommand starts.
			commandBinder.Bind<FinishedAwakeFromBackgroundSignal>()
				.To<CheckDailyRewardWhenComingFromBackground>()
				.To<CheckDailyRewardCommand> ()
				.InSequence();

			// Both reset signals end in the LoadEpisodeSignal sequence taken from
			// RootContext.commandBinder, because this context binds no LoadEpisodeSignal of its
			// own.
			commandBinder.Bind<ResetPlayerSignal>()
				.To<ResetPlayerCommand>()
				.ToSequence<LoadEpisodeSignal>(RootContext.commandBinder).InSequence();
			commandBinder.Bind<ResetEpisodeProgressSignal>()
				.To<ResetEpisodeProgressCommand>()
				.ToSequence<LoadEpisodeSignal>(RootContext.commandBinder).InSequence();

			// Debug path: unlock the task, download the current episode again, then reload the
			// main menu scene, each step waiting for the one before.
			commandBinder.Bind<DebugUnlockTaskSignal>()
				.To<DebugUnlockTaskCommand>()
				.To<DownloadCurrentEpisodeCommand>()
				.To<LoadMainMenuSceneCommand>()
				.InSequence();

			commandBinder.Bind<CheckToShowJournalSignal>().To<CheckToShowJournalCommand>();
			commandBinder.Bind<SetLanguageSignal>().To<SetLanguageCommand>();
			// PlayEpisodeMapMusicCommand is also the first step of the StartSignal sequence. This
			// binding lets it run again whenever the signal fires.
			commandBinder.Bind<PlayEpisodeMapMusicSignal>().To<PlayEpisodeMapMusicCommand>();
			commandBinder.Bind<InitSupportViewSignal>().To<InitSupportViewCommand>();
			// DisableTutorialSignal is also bound below as a singleton, so every class that
			// injects it gets one shared instance.
			commandBinder.Bind<DisableTutorialSignal>().To<DisableTutorialCommand>();
		}

		protected override void BootstrapModels()
		{
		}		

		protected override void BootstrapViews ()
		{
			// Each mediator is created when its view type registers with this context. A view
			// added without a line here gets no mediator.
			mediationBinder.Bind<MainMenuView>().To<MainMenuMediator>();
			mediationBinder.Bind<TopStatusBarView>().To<TopStatusBarMediator>();
			mediationBinder.Bind<JournalView>().To<JournalMediator>();
			mediationBinder.Bind<SceneInfoView>().To<SceneInfoMediator>();
			mediationBinder.Bind<BottomBarView>().To<BottomBarMediator>();
			mediationBinder.Bind<SceneDiscoveredView>().To<SceneDiscoveredMediator>();
			mediationBinder.Bind<SettingsMenuView>().To<SettingsMenuMediator>();
			mediationBinder.Bind<TutorialView>().To<TutorialMediator>();
			mediationBinder.Bind<LanguageSelectorView>().To<LanguageSelectorMediator>();
			mediationBinder.Bind<HiddenWebView>().To<HiddenWebMediator>();
			mediationBinder.Bind<TradeBadgesView>().To<TradeBadgesMediator>();
			mediationBinder.Bind<DebugMenuView>().To<DebugMenuMediator>();
			mediationBinder.Bind<PasswordProtectedView>().To<PasswordProtectedMediator>();
		}		

		protected override void BootstrapServices()
		{
		}

		protected override void BootstrapSignals()
		{
			injectionBinder.Bind<ShowSceneInfoSignal>().ToSingleton();
			// CrossContext lets other contexts inject this same ShowSettingsMenuSignal instance,
			// so a dispatch from another scene reaches listeners in this one.
			injectionBinder.Bind<ShowSettingsMenuSignal>().ToSingleton().CrossContext();
			injectionBinder.Bind<MainMenuSubviewShownSignal>().ToSingleton();
			injectionBinder.Bind<ShowEpisodeMapSignal>().ToSingleton();
			injectionBinder.Bind<ShowBadgeEarnedAnimationSignal>().ToSingleton();
			injectionBinder.Bind<DisableTutorialSignal>().ToSingleton();
		}
	}
}
