/*
 * Thank-you popup scene context. It attaches ThankyouPopupMediator to ThankyouPopupView and leaves
 * the command, model, service and signal hooks empty. It turns on both fades, and it has only the
 * view-and-autostartup constructor.
 */
using Alsanor.HiddenGame.Controller.Common;
using strange.extensions.command.api;
using strange.extensions.context.impl;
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
using Alsanor.HiddenGame.Views.ItemShop;
using Alsanor.HiddenGame.Views.MainMenu;
using Alsanor.HiddenGame.Views.PlayerItemPopup;
using Alsanor.HiddenGame.Views.Puzzle;
using Alsanor.HiddenGame.Views.Puzzle.Timing;
using Alsanor.HiddenGame.Views.RatingFilter;
using Alsanor.HiddenGame.Views.SceneInfo;
using Alsanor.HiddenGame.Views.StarterPack;
using Alsanor.HiddenGame.Views.ThankyouPopup;
using Alsanor.HiddenGame.Views.Tutorial;

namespace Alsanor.HiddenGame.Setup
{
	public class ThankyouSceneContext : HiddenBaseContext
	{
		public ThankyouSceneContext(MonoBehaviour view, bool autoStartup) : base(view, autoStartup)
		{
		}

		public override MainView MainView{ get {return MainView.ThankyouPopupScene;} }

		/// <summary>
		/// Both fades are on, as in the main menu and rating filter contexts, while the other popup
		/// contexts turn them off.
		/// </summary>
		public override bool FadeInOnStart { get {return true;} }
		public override bool FadeOutOnExit { get {return true;} }

		protected override void BootstrapViews()
		{
			// This is the only binding here, so any commands or signals the popup uses must be
			// bound in other contexts.
			mediationBinder.Bind<ThankyouPopupView>().To<ThankyouPopupMediator>();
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
		}
	}
}
