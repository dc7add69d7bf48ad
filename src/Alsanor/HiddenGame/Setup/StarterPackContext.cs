/*
 * Starter pack scene context, plus three signal types that each carry a PackConfig. The context
 * keeps its scene on top without fades and attaches mediators to the icon and popup views. Of the
 * three signals, only ShowNagPopupSignal is bound here, as a singleton. It has just the
 * view-and-autostartup constructor.
 */
using Alsanor.HiddenGame.Controller.Common;
using strange.extensions.command.api;
using strange.extensions.context.impl;
using strange.extensions.signal.impl;
using UnityEngine;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Controller.Audio;
using Alsanor.HiddenGame.Controller.CDNService;
using Alsanor.HiddenGame.Controller.DailyRewards;
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Controller.HiddenDebug;
using Alsanor.HiddenGame.Controller.MainMenu;
using Alsanor.HiddenGame.Controller.Puzzles;
using Alsanor.HiddenGame.Controller.Puzzles.Timing;
using Alsanor.HiddenGame.Controller.StartScene;
using Alsanor.HiddenGame.Controller.Tutorial;
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Model.Puzzle;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Views.ItemShop;
using Alsanor.HiddenGame.Views.MainMenu;
using Alsanor.HiddenGame.Views.PlayerItemPopup;
using Alsanor.HiddenGame.Views.Puzzle;
using Alsanor.HiddenGame.Views.Puzzle.Timing;
using Alsanor.HiddenGame.Views.RatingFilter;
using Alsanor.HiddenGame.Views.SceneInfo;
using Alsanor.HiddenGame.Views.StarterPack;
using Alsanor.HiddenGame.Views.Tutorial;

namespace Alsanor.HiddenGame.Setup
{
	// signal carrying pack info to the neccesary UI signals 
	public class ShowStarterPackSignal : Signal<PackConfig>
	{
		
	}
	/// <summary>
	/// Carries the PackConfig for the starter pack icon. This context does not bind it.
	/// </summary>
	public class ShowStarterPackIconSignal : Signal<PackConfig>
	{

	}
	/// <summary>
	/// Carries the PackConfig for the nag popup. It is the one signal this context binds.
	/// </summary>
	public class ShowNagPopupSignal : Signal<PackConfig>
	{
		
	}

	public class StarterPackContext : HiddenBaseContext
	{
		public StarterPackContext(MonoBehaviour view, bool autoStartup) : base(view, autoStartup)
		{
		}

		/// <summary>
		/// StayOnTop is true here and in PlayerItemPopupSceneContext only.
		/// </summary>
		public override bool StayOnTop { get {return true;} }

		public override MainView MainView{ get {return MainView.StarterPackScene;} }

		public override bool FadeInOnStart { get {return false;} }
		public override bool FadeOutOnExit { get {return false;} }

		protected override void BootstrapViews ()
		{
			mediationBinder.Bind<StarterPackIconView>().To<StarterPackIconMediator>();
			// Both starter pack views get their own mediator when they register with this context.
			mediationBinder.Bind<StarterPackPopupView>().To<StarterPackPopupMediator>();
		}

		protected override void BootstrapCommands()
		{
		}

		protected override void BootstrapModels()
		{
		}

		protected override void BootstrapServices()
		{
		}

		protected override void BootstrapSignals()
		{
			// As a singleton, every class that injects ShowNagPopupSignal shares the same
			// instance.
			injectionBinder.Bind<ShowNagPopupSignal>().ToSingleton();
		}
	}
}
