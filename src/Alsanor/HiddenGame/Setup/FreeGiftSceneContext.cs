using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Controller.Tutorial;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Views;
using UnityEngine;

namespace Alsanor.HiddenGame.Setup
{
	/// <summary>
	/// Context for the free gift popup of the episode gate tutorial, layered over the gate.
	/// </summary>
	public class FreeGiftSceneContext : HiddenBaseContext
	{
		public FreeGiftSceneContext()
		{
		}

		public FreeGiftSceneContext(MonoBehaviour view, bool autoStartup) : base(view, autoStartup)
		{
		}

		public override MainView MainView { get { return MainView.FreeGiftScene; } }

		/// <summary>
		/// Like the other popups it stays on top and opens and closes without a fade.
		/// </summary>
		public override bool StayOnTop { get { return true; } }
		public override bool FadeInOnStart { get { return false; } }
		public override bool FadeOutOnExit { get { return false; } }

		protected override void BootstrapCommands()
		{
			// Taking the gift performs the free gift step of the episode gate tutorial.
			commandBinder.Bind<FreeGiftGrantedSignal>().To<TriggerEpisodeGateFreeGiftTutorialCompletedCommand>();
		}

		protected override void BootstrapModels()
		{
		}

		protected override void BootstrapViews()
		{
			mediationBinder.Bind<FreeGiftView>().To<FreeGiftMediator>();
		}

		protected override void BootstrapServices()
		{
		}

		protected override void BootstrapSignals()
		{
		}
	}
}
