/*
 * Sets up the gather-your-thoughts scene on top of HiddenBaseContext. It names the main view and
 * asks for fades on start and exit. It binds the follow-up selection signal to its command and the
 * view to its mediator, and leaves the model, service and signal steps empty.
 */
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Controller.Task;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Views.GatherYourThoughts;
using UnityEngine;

namespace Alsanor.HiddenGame.Setup
{
	/// <summary>
	/// Context for the gather-your-thoughts task, where the player picks the follow-up task.
	/// </summary>
	public class GatherYourThoughtsSceneContext : HiddenBaseContext
	{
		public GatherYourThoughtsSceneContext()
		{
		}

		public GatherYourThoughtsSceneContext(MonoBehaviour view, bool autoStartup) : base(view, autoStartup)
		{
		}

		public override MainView MainView { get { return MainView.GatherYourThoughtsScene; } }

		public override bool FadeInOnStart { get { return true; } }
		public override bool FadeOutOnExit { get { return true; } }

		protected override void BootstrapCommands()
		{
			commandBinder.Bind<SelectGatherYourThoughtsFollowUpTaskSignal>().To<SelectGatherYourThoughtsFollowUpTaskCommand>();
		}

		protected override void BootstrapModels()
		{
		}

		protected override void BootstrapViews()
		{
			// Each GatherYourThoughtsView that registers gets a GatherYourThoughtsMediator, which
			// talks to the rest of this context for it.
			mediationBinder.Bind<GatherYourThoughtsView>().To<GatherYourThoughtsMediator>();
		}

		protected override void BootstrapServices()
		{
		}

		protected override void BootstrapSignals()
		{
		}
	}
}
