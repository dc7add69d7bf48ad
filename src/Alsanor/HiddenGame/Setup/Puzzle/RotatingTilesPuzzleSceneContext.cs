/*
 * Rotating-tiles puzzle context. StartSignal runs InitRotatingTilesPuzzleCommand, and
 * PuzzleRotateTileSignal runs PuzzleRotateTileCommand. It adds the RotatingTilesPuzzleView
 * mediator and a singleton PuzzleRotateTileCompletedSignal on top of the base puzzle bindings.
 */
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Controller.Puzzles;
using UnityEngine;
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Views.Puzzle;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Model.Puzzle;
using Alsanor.HiddenGame.Controller.Common;
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Controller.DailyRewards;

namespace Alsanor.HiddenGame.Setup.Puzzle
{
	public class RotatingTilesPuzzleSceneContext : BasePuzzleSceneContext
	{
		public RotatingTilesPuzzleSceneContext()
		{
		}

		public RotatingTilesPuzzleSceneContext(MonoBehaviour view, bool autoStartup) : base(view, autoStartup)
		{
		}

		public override MainView MainView{ get {return MainView.RotatingTilesPuzzleScene;} }

		protected override void BindPuzzleStartSignalWithPuzzleInitCommand()
		{
			commandBinder.Bind<StartSignal>().To<InitRotatingTilesPuzzleCommand>();
		}

		protected override void BootstrapCommands()
		{
			// Calling base is required: the base method calls the StartSignal hook and binds the
			// start, end and music signals. Skipping it would drop all of these.
			base.BootstrapCommands();
			commandBinder.Bind<PuzzleRotateTileSignal>().To<PuzzleRotateTileCommand>();
		}

		protected override void BootstrapViews ()
		{
			base.BootstrapViews();
			mediationBinder.Bind<RotatingTilesPuzzleView>().To<RotatingTilesPuzzleMediator>();
		}

		protected override void BootstrapSignals()
		{
			base.BootstrapSignals();
			// This is a singleton, so every class that injects it shares one instance.
			injectionBinder.Bind<PuzzleRotateTileCompletedSignal>().ToSingleton();
		}
	}
}
