/*
 * Timing puzzle context. StartSignal runs InitTimingPuzzleSceneCommand, and TimingPuzzleView gets
 * its mediator next to the shared HUD. The fade flags and every other binding come from
 * BasePuzzleSceneContext.
 */
using Alsanor.HiddenGame.Controller.Puzzles;
using UnityEngine;
using Alsanor.HiddenGame.Views.Puzzle;
using Alsanor.HiddenGame.Views.Puzzle.Timing;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Controller.Puzzles.Timing;
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Model.UI;

namespace Alsanor.HiddenGame.Setup.Puzzle
{
	public class TimingPuzzleSceneContext : BasePuzzleSceneContext
	{
		public TimingPuzzleSceneContext() {}

		public TimingPuzzleSceneContext(MonoBehaviour view, bool autoStartup) : base(view, autoStartup) {}

		protected override void BindPuzzleStartSignalWithPuzzleInitCommand()
		{
			commandBinder.Bind<StartSignal>().To<InitTimingPuzzleSceneCommand>();
		}

		protected override void BootstrapViews ()
		{
			// Calling base keeps the shared PuzzleHudView binding.
			base.BootstrapViews();
			mediationBinder.Bind<TimingPuzzleView>().To<TimingPuzzleMediator>();
		}

		public override MainView MainView { get {return MainView.TimingPuzzleScene;} }
	}
}
