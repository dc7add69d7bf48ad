/*
 * Context for the player item popup scene. It only attaches PlayerItemPopupMediator to
 * PlayerItemPopupView, so any commands or signals the popup relies on come from bindings in other
 * contexts. It sets StayOnTop and turns off both fades.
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
using Alsanor.HiddenGame.Controller.Tutorial;
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Model.Puzzle;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Views.MainMenu;
using Alsanor.HiddenGame.Views.PlayerItemPopup;
using Alsanor.HiddenGame.Views.Puzzle;
using Alsanor.HiddenGame.Views.RatingFilter;
using Alsanor.HiddenGame.Views.SceneInfo;
using Alsanor.HiddenGame.Views.StarterPack;
using Alsanor.HiddenGame.Views.Tutorial;

namespace Alsanor.HiddenGame.Setup
{
	public class PlayerItemPopupSceneContext : HiddenBaseContext
	{
		public PlayerItemPopupSceneContext(){}
		public PlayerItemPopupSceneContext(MonoBehaviour view, bool autoStartup) : base(view, autoStartup)
		{
		}

		public override MainView MainView{ get {return MainView.PlayerItemPopupScene;} }

		/// <summary>
		/// StayOnTop is true here and in StarterPackContext. Every other context in these files
		/// keeps the base value.
		/// </summary>
		public override bool StayOnTop { get {return true;} }
		public override bool FadeInOnStart { get {return false;} }
		public override bool FadeOutOnExit { get {return false;} }

		protected override void BootstrapCommands()
		{
		}

		protected override void BootstrapModels()
		{
		}		

		protected override void BootstrapViews ()
		{
			// This is the context's only binding; its commands, models, services and signals are
			// left empty.
			mediationBinder.Bind<PlayerItemPopupView>().To<PlayerItemPopupMediator>();

		}		

		protected override void BootstrapServices()
		{
		}

		protected override void BootstrapSignals()
		{
		}
	}
}
