using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Controller.Cutscenes;
using Alsanor.HiddenGame.Controller.EpisodeGate;
using Alsanor.HiddenGame.Controller.Tutorial;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Views.EpisodeGate;
using Alsanor.HiddenGame.Views.Tutorial;
using UnityEngine;

namespace Alsanor.HiddenGame.Setup
{
	/// <summary>
	/// Context for the episode gate: unlock, preorder or play the next episode, or watch its
	/// trailer.
	/// </summary>
	public class EpisodeGateSceneContext : HiddenBaseContext
	{
		public EpisodeGateSceneContext()
		{
		}

		public EpisodeGateSceneContext(MonoBehaviour view, bool autoStartup) : base(view, autoStartup)
		{
		}

		public override MainView MainView { get { return MainView.EpisodeGateScene; } }

		public override bool FadeInOnStart { get { return true; } }
		public override bool FadeOutOnExit { get { return true; } }

		protected override void BootstrapCommands()
		{
			// The skip tutorial is performed only by a successful unlock.
			commandBinder.Bind<TryUnlockNextEpisodeSignal>()
				.To<TryUnlockNextEpisodeCommand>()
				.To<TriggerEpisodeGateSkipTutorialCompletedCommand>()
				.InSequence();
			commandBinder.Bind<TryPreorderNextEpisodeSignal>()
				.To<TryPreorderNextEpisodeCommand>()
				.To<TriggerEpisodeGateSkipTutorialCompletedCommand>()
				.InSequence();
			commandBinder.Bind<ShowTrailerSignal>().To<ShowTrailerCommand>();

			// On this screen's start: first the free gift that pays the unlock, then the tutorial
			// that unlocks with it. Other contexts starting meanwhile fail the context check.
			commandBinder.Bind<ContextStartedSignal>()
				.To<CheckEpisodeGateContextCommand>()
				.To<CheckEpisodeGateFreeGiftTutorialCommand>()
				.To<CheckEpisodeGateSkipTutorialCommand>()
				.InSequence();
		}

		protected override void BootstrapModels()
		{
		}

		protected override void BootstrapViews()
		{
			mediationBinder.Bind<EpisodeGateSceneView>().To<EpisodeGateSceneMediator>();
			mediationBinder.Bind<TutorialView>().To<TutorialMediator>();
		}

		protected override void BootstrapServices()
		{
		}

		protected override void BootstrapSignals()
		{
		}
	}
}
