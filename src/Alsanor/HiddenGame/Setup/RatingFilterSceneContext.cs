/*
 * Rating filter scene context. It pairs only RatingFilterView with RatingFilterMediator and leaves
 * the command, model, service and signal hooks empty. Like the main menu and thank-you contexts,
 * it turns on both fades.
 */
using Alsanor.HiddenGame.Setup;
using UnityEngine;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Views.RatingFilter;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Controller.Audio;
using Alsanor.HiddenGame.Views.StarterPack;
using Alsanor.HiddenGame.Model.Puzzle;
using Alsanor.HiddenGame.Views.PlayerItemPopup;
using Alsanor.HiddenGame.Views.SceneInfo;
using Alsanor.HiddenGame.Controller.MainMenu;
using Alsanor.HiddenGame.Controller.CDNService;
using Alsanor.HiddenGame.Controller.Common;
using Alsanor.HiddenGame.Controller.DailyRewards;
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Controller.Puzzles;
using Alsanor.HiddenGame.Views.MainMenu;
using Alsanor.HiddenGame.Views.Puzzle;
using Alsanor.HiddenGame.Views.Tutorial;
using Alsanor.HiddenGame.Controller.Offers;
using Alsanor.HiddenGame.Controller.HiddenDebug;
using Alsanor.HiddenGame.Views.ItemShop;

namespace Alsanor.HiddenGame.Setup
{
	public class RatingFilterSceneContext : HiddenBaseContext
	{
		public RatingFilterSceneContext() {}
		public RatingFilterSceneContext(MonoBehaviour view, bool autoStartup) : base(view, autoStartup) {}

		public override MainView MainView{ get {return MainView.RatingFilterScene;} }

		public override bool FadeInOnStart { get {return true;} }
		public override bool FadeOutOnExit { get {return true;} }

		protected override void BootstrapCommands()
		{
		}

		protected override void BootstrapModels()
		{
		}		

		protected override void BootstrapViews ()
		{
			// The mediator is created when a RatingFilterView registers with this context. Any
			// signals it injects must be bound in other contexts.
			mediationBinder.Bind<RatingFilterView>().To<RatingFilterMediator>();
		}		

		protected override void BootstrapServices()
		{
		}

		protected override void BootstrapSignals()
		{
		}
	}
}
