using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Controller.Tutorial;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Views.EndScene;
using Alsanor.HiddenGame.Views.Tutorial;
using UnityEngine;

namespace Alsanor.HiddenGame.Setup
{
	/// <summary>
	/// Context for the end-round screen, loaded over the round or puzzle that just ended.
	/// </summary>
	public class EndSceneContext : HiddenBaseContext
	{
		public EndSceneContext()
		{
		}

		public EndSceneContext(MonoBehaviour view, bool autoStartup) : base(view, autoStartup)
		{
		}

		public override MainView MainView { get { return MainView.EndRoundScene; } }

		/// <summary>
		/// It appears over the ended round without a fade; its mediator fades before it closes.
		/// </summary>
		public override bool FadeInOnStart { get { return false; } }
		public override bool FadeOutOnExit { get { return false; } }

		protected override void BootstrapCommands()
		{
			// Every context start reaches this binding while the screen is up; the context check
			// lets the end-round tutorials start only with this screen.
			commandBinder.Bind<ContextStartedSignal>()
				.To<CheckEndRoundContextCommand>()
				.To<CheckTaskCompletedTutorialCommand>()
				.To<CheckEndRoundTutorialCommand>()
				.InSequence();
		}

		protected override void BootstrapModels()
		{
		}

		protected override void BootstrapViews()
		{
			mediationBinder.Bind<EndRoundView>().To<EndRoundMediator>();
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
