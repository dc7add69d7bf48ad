using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Controller.HO;
using Alsanor.HiddenGame.Controller.Tutorial;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.Tutorial;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Views.HOScene;
using Alsanor.HiddenGame.Views.Tutorial;
using UnityEngine;

namespace Alsanor.HiddenGame.Setup
{
	/// <summary>
	/// Context for a hidden-object round. The round is set up on start; the root's task or free
	/// play sequence then plays it.
	/// </summary>
	public class HOSceneContext : HiddenBaseContext
	{
		public HOSceneContext()
		{
		}

		public HOSceneContext(MonoBehaviour view, bool autoStartup) : base(view, autoStartup)
		{
		}

		public override MainView MainView { get { return MainView.HOScene; } }

		/// <summary>
		/// The scene mediator ends the loading screen when the round starts, after a start
		/// dialogue if there is one; the scene fades out when it is replaced.
		/// </summary>
		public override bool FadeInOnStart { get { return false; } }
		public override bool FadeOutOnExit { get { return true; } }

		protected override void BootstrapCommands()
		{
			// The context starts only once the scene is set up. While the HO item tutorial is open
			// the round shows its tutorial items and drops no rewards.
			if (injectionBinder.GetInstance<TutorialConfigManager>().HasOpenStep(TutorialStep.HOItem))
			{
				commandBinder.Bind<StartSignal>()
					.To<TutorialHOInitGameCommand>()
					.To<RemoveRewardsCommand>()
					.InSequence();
			}
			else
			{
				commandBinder.Bind<StartSignal>().To<HOInitGameCommand>().InSequence();
			}

			commandBinder.Bind<HOStartGameSignal>().To<HOStartGameCommand>().To<CheckHOItemTutorialCommand>();
			commandBinder.Bind<HOItemFoundSignal>().To<HOItemFoundCommand>().To<TriggerHOItemTutorialPerformedCommand>();
			commandBinder.Bind<HOMissedClickSignal>().To<HOMissedClickCommand>();
			commandBinder.Bind<HOHintSignal>().To<HOHintCommand>();
			commandBinder.Bind<HOSuperHintSignal>().To<HOSuperHintCommand>();
			commandBinder.Bind<HOPauseSignal>().To<HOPauseCommand>();
			commandBinder.Bind<HOFinishGameSignal>().To<HOFinishGameCommand>();
		}

		protected override void BootstrapModels()
		{
			// One model per round, shared by the commands and mediators of this scene.
			injectionBinder.Bind<HOGameModel>().ToSingleton();
		}

		protected override void BootstrapViews()
		{
			mediationBinder.Bind<HOSceneView>().To<HOSceneMediator>();
			mediationBinder.Bind<HOHudView>().To<HOHudMediator>();
			mediationBinder.Bind<HOHintButtonView>().To<HOHintButtonMediator>();
			mediationBinder.Bind<HOShopMenuView>().To<HOShopMenuMediator>();
			mediationBinder.Bind<TutorialView>().To<TutorialMediator>();
		}

		protected override void BootstrapServices()
		{
		}

		protected override void BootstrapSignals()
		{
			// Singletons, so the commands and mediators of the round share one instance each. The
			// signals of the round that the root's commands use are bound by the root.
			injectionBinder.Bind<HOSceneSetupSignal>().ToSingleton();
			injectionBinder.Bind<HOItemFoundSignal>().ToSingleton();
			injectionBinder.Bind<HOMissedClickSignal>().ToSingleton();
			injectionBinder.Bind<HOHintSignal>().ToSingleton();
			injectionBinder.Bind<HOSuperHintSignal>().ToSingleton();
			injectionBinder.Bind<HOPauseSignal>().ToSingleton();
			injectionBinder.Bind<HOFinishGameSignal>().ToSingleton();
			injectionBinder.Bind<HOUpdateItemsSignal>().ToSingleton();
			injectionBinder.Bind<HOClueFoundSignal>().ToSingleton();
			injectionBinder.Bind<HOSetupClueFoundEffectSignal>().ToSingleton();
			injectionBinder.Bind<HOShowClueFoundPopupSignal>().ToSingleton();
			injectionBinder.Bind<HOSkipClueFoundEffectSignal>().ToSingleton();
			injectionBinder.Bind<HOClueFoundCompletedSignal>().ToSingleton();
			injectionBinder.Bind<HOShowHintForObjectSignal>().ToSingleton();
			injectionBinder.Bind<HOReplaceHiddenObjectSignal>().ToSingleton();
			injectionBinder.Bind<PlayItemFoundAnimationSignal>().ToSingleton();
			injectionBinder.Bind<PlayRandomRewardFoundAnimationSignal>().ToSingleton();
			injectionBinder.Bind<HOShowShopMenuSignal>().ToSingleton();
			injectionBinder.Bind<HOUpdateHintChargesSignal>().ToSingleton();
		}
	}
}
