/*
 * Take-fingerprints puzzle context. StartSignal runs InitTakeFingerprintsPuzzleCommand, and the
 * TakeFingerprintsPuzzleView mediator is added beside the shared HUD. The commands, models and
 * signals all come from BasePuzzleSceneContext.
 */
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Controller.Puzzles;
using UnityEngine;
using Alsanor.HiddenGame.Views.Puzzle;
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Mediators.Puzzle;

namespace Alsanor.HiddenGame.Setup.Puzzle
{
	public class TakeFingerprintsPuzzleSceneContext : BasePuzzleSceneContext
	{
		public TakeFingerprintsPuzzleSceneContext()
		{
			
		}

		public TakeFingerprintsPuzzleSceneContext(MonoBehaviour view, bool autoStartup) : base(view, autoStartup)
		{
		}

		public override MainView MainView{ get {return MainView.TakeFingerprintsPuzzleScene;} }

		protected override void BindPuzzleStartSignalWithPuzzleInitCommand()
		{
			commandBinder.Bind<StartSignal>().To<InitTakeFingerprintsPuzzleCommand>();
		}

		protected override void BootstrapViews ()
		{
			// Calling base keeps the shared PuzzleHudView binding.
			base.BootstrapViews();
			mediationBinder.Bind<TakeFingerprintsPuzzleView>().To<TakeFingerprintsPuzzleMediator>();
		}
	}
}
