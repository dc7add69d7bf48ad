/*
 * Swipe puzzle context. StartSignal runs InitSwipePuzzleSceneCommand, and SwipePuzzleView gets its
 * mediator next to the shared HUD. Unlike the other puzzle contexts, it has only the
 * view-and-autostartup constructor.
 */
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Controller.Puzzles;
using UnityEngine;
using Alsanor.HiddenGame.Views.Puzzle;
using strange.extensions.context.impl;
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Model.UI;

namespace Alsanor.HiddenGame.Setup.Puzzle
{
	public class SwipePuzzleSceneContext : BasePuzzleSceneContext
	{
		public SwipePuzzleSceneContext(MonoBehaviour view, bool autoStartup) : base(view, autoStartup)
		{
		}

		public override MainView MainView{ get {return MainView.SwipePuzzleScene;} }

		protected override void BindPuzzleStartSignalWithPuzzleInitCommand()
		{
			commandBinder.Bind<StartSignal>().To<InitSwipePuzzleSceneCommand>();
		}

		protected override void BootstrapViews ()
		{
			// Calling base keeps the shared PuzzleHudView binding.
			base.BootstrapViews();
			mediationBinder.Bind<SwipePuzzleView>().To<SwipePuzzleMediator>();
		}
	}
}
