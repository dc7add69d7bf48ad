/*
 * Connects the timing puzzle view to the shared puzzle flow: starting shows the first target, the
 * crosshairs and the background effect, pause and autocomplete are forwarded, and completion ends
 * the game.
 */
using Alsanor.HiddenGame.Model.Puzzle;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Alsanor.HiddenGame.Views.Puzzle.Timing{
	public class TimingPuzzleMediator: BasePuzzleMediator<TimingPuzzleView, TimingPuzzleConfig>{

		public override void OnRegister(){
			base.OnRegister();
			View.TimingPuzzleCompletedSignal.AddListener(HandleViewTimingPuzzleCompletedSignal);
		}

		protected override void StartGame(){
			base.StartGame();
			View.ActivateNextTarget();
			View.ToggleCrosshairs(true);
			View.ToggleEffect = true;
		}

		protected override void HandlePuzzlePaused(bool pause, bool showTutorial){
			base.HandlePuzzlePaused(pause, showTutorial);
			View.Pause(pause, showTutorial);
		}

		protected override void AutoComplete(){
			View.AutoComplete();
		}

		void HandleViewTimingPuzzleCompletedSignal(){
			// Unsubscribing first means a repeated completion dispatch cannot call EndGame twice.
			View.TimingPuzzleCompletedSignal.RemoveListener(HandleViewTimingPuzzleCompletedSignal);
			EndGame();
		}
	}
}
