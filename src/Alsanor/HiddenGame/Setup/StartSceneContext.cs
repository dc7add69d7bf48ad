/*
 * Start scene context. Its only binding sends StartSignal to StartSceneStartCommand. It pairs no
 * views, adds no models, services or signals, and turns off both fades.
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
using Alsanor.HiddenGame.Controller.Offers;
using Alsanor.HiddenGame.Controller.HiddenDebug;
using Alsanor.HiddenGame.Controller.Tutorial;
using Alsanor.HiddenGame.Controller.StartScene;
using strange.extensions.context.impl;
using Alsanor.HiddenGame.Views.ItemShop;

namespace Alsanor.HiddenGame.Setup
{
	public class StartSceneContext : HiddenBaseContext
	{
		public StartSceneContext() {}
		public StartSceneContext(MonoBehaviour view, bool autoStartup) : base(view, autoStartup) {}

		public override bool FadeInOnStart { get {return false;} }
		public override bool FadeOutOnExit { get {return false;} }

		protected override void BootstrapCommands()
		{
			// This is a single command, not a sequence; nothing else in this context runs on
			// StartSignal.
			commandBinder.Bind<StartSignal>().To<StartSceneStartCommand>();
		}

		protected override void BootstrapModels()
		{
		}

		protected override void BootstrapViews ()
		{
		}

		protected override void BootstrapServices()
		{
		}

		protected override void BootstrapSignals()
		{
		}

		/// <summary>
		/// MainView reports StartScene.
		/// </summary>
		public override MainView MainView { get {return MainView.StartScene;} }
	}
}
