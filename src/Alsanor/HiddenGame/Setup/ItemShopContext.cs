/*
 * Item shop scene context. It attaches ItemShopMediator to ItemShopView and registers no commands,
 * models, services or signals of its own, so anything else the shop uses must be bound outside
 * this context. MainView reports ItemShopScene, and neither fade flag is set.
 */
using strange.extensions.command.api;
using strange.extensions.context.impl;
using UnityEngine;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Controller.Audio;
using Alsanor.HiddenGame.Controller.CDNService;
using Alsanor.HiddenGame.Controller.Common;
using Alsanor.HiddenGame.Controller.DailyRewards;
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Controller.HiddenDebug;
using Alsanor.HiddenGame.Controller.MainMenu;
using Alsanor.HiddenGame.Controller.Offers;
using Alsanor.HiddenGame.Controller.Puzzles;
using Alsanor.HiddenGame.Controller.Puzzles.Timing;
using Alsanor.HiddenGame.Controller.StartScene;
using Alsanor.HiddenGame.Controller.Tutorial;
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Model.Puzzle;
using Alsanor.HiddenGame.Model.UI;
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
	public class ItemShopContext : HiddenBaseContext
	{
		public ItemShopContext(){}
		public ItemShopContext(MonoBehaviour view, bool autoStartup) : base(view, autoStartup)
		{
		}

		public override MainView MainView{ get {return MainView.ItemShopScene;} }

		/// <summary>
		/// Both fades are off here, while the main menu, rating filter and thank-you contexts turn
		/// both on.
		/// </summary>
		public override bool FadeInOnStart { get {return false;} }
		public override bool FadeOutOnExit { get {return false;} }

		protected override void BootstrapCommands()
		{
		}

		protected override void BootstrapModels()
		{
		}		

		/// <summary>
		/// StrangeIoC's mediation binder creates an ItemShopMediator for each ItemShopView that
		/// registers with this context, and the mediator is the part that gets injected.
		/// </summary>
		protected override void BootstrapViews ()
		{
			mediationBinder.Bind<ItemShopView>().To<ItemShopMediator>();
		}		

		protected override void BootstrapServices()
		{
		}

		protected override void BootstrapSignals()
		{
		}
	}
}
