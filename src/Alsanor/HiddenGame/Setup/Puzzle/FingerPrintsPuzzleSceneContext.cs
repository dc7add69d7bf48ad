/*
 * Fingerprints puzzle context. StartSignal runs InitFingerprintsPuzzleCommand, and the
 * FingerprintsPuzzleView mediator sits beside the shared HUD binding. Everything else comes from
 * BasePuzzleSceneContext.
 */
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Controller.Puzzles;
using UnityEngine;
using Alsanor.HiddenGame.Views.Puzzle;
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Model.UI;

namespace Alsanor.HiddenGame.Setup.Puzzle
{
	public class FingerprintsPuzzleSceneContext : BasePuzzleSceneContext
	{
		public FingerprintsPuzzleSceneContext()
		{
		}

		public FingerprintsPuzzleSceneContext(MonoBehaviour view, bool autoStartup) : base(view, autoStartup)
		{
		}

		public override MainView MainView{ get {return MainView.FingerprintsPuzzleScene;} }

		protected override void BindPuzzleStartSignalWithPuzzleInitCommand()
		{
			commandBinder.Bind<StartSignal>().To<InitFingerprintsPuzzleCommand>();
		}


		protected override void BootstrapViews ()
		{
			// Calling base keeps the shared PuzzleHudView binding.
			base.BootstrapViews();
			mediationBinder.Bind<FingerprintsPuzzleView>().To<FingerprintsPuzzleMediator>();
		}
	}
}
