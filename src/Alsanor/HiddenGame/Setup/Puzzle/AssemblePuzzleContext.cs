/*
 * Assemble-puzzle scene context built on BasePuzzleSceneContext. StartSignal runs
 * InitAssemblePuzzleSceneCommand. On top of the shared puzzle HUD and signals, it adds the
 * AssemblePuzzleView mediator and a singleton SetupAssemblePuzzleViewSignal.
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
using Alsanor.HiddenGame.Controller.Audio;
using Alsanor.HiddenGame.Controller.DailyRewards;

namespace Alsanor.HiddenGame.Setup.Puzzle
{
	public class AssemblePuzzleContext : BasePuzzleSceneContext
	{
		public AssemblePuzzleContext()
		{
		}

		public AssemblePuzzleContext(MonoBehaviour view, bool autoStartup) : base(view, autoStartup)
		{
		}

		public override MainView MainView{ get {return MainView.AssemblePuzzleScene;} }

		protected override void BindPuzzleStartSignalWithPuzzleInitCommand()
		{
			commandBinder.Bind<StartSignal>().To<InitAssemblePuzzleSceneCommand>();
		}

		protected override void BootstrapViews ()
		{
			// Calling base first keeps the PuzzleHudView binding; without it the HUD would get no
			// mediator.
			base.BootstrapViews();
			mediationBinder.Bind<AssemblePuzzleView>().To<AssemblePuzzleMediator>();
		}

		protected override void BootstrapSignals()
		{
			// Calling base keeps the four shared puzzle signals bound before this scene adds its
			// own.
			base.BootstrapSignals();
			injectionBinder.Bind<SetupAssemblePuzzleViewSignal>().ToSingleton();
		}
	}
}
