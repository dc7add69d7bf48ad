/*
 * Sets up the global map scene on top of HiddenBaseContext. It names the main view, asks for fades
 * on start and exit, runs GlobalMapStartCommand when StartSignal fires, and gives each
 * GlobalMapView a GlobalMapMediator; the other setup steps add nothing.
 */
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Controller.GlobalMap;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Views.GlobalMap;
using UnityEngine;

namespace Alsanor.HiddenGame.Setup
{
	/// <summary>
	/// Context for the global map of all episodes.
	/// </summary>
	public class GlobalMapContext : HiddenBaseContext
	{
		public GlobalMapContext()
		{
		}

		public GlobalMapContext(MonoBehaviour view, bool autoStartup) : base(view, autoStartup)
		{
		}

		public override MainView MainView { get { return MainView.GlobalMapScene; } }

		public override bool FadeInOnStart { get { return true; } }
		public override bool FadeOutOnExit { get { return true; } }

		protected override void BootstrapCommands()
		{
			commandBinder.Bind<StartSignal>().To<GlobalMapStartCommand>();
		}

		protected override void BootstrapModels()
		{
		}

		protected override void BootstrapViews()
		{
			mediationBinder.Bind<GlobalMapView>().To<GlobalMapMediator>();
		}

		protected override void BootstrapServices()
		{
		}

		protected override void BootstrapSignals()
		{
		}
	}
}
