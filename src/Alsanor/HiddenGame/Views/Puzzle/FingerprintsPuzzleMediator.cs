/*
 * Connects the fingerprints view to the shared puzzle mediator flow: it plays a correct or
 * incorrect sound for each drop, passes pause and auto-complete on to the view, and ends the game
 * when the view reports completion.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.HiddenGame.Model.Puzzle;
using Alsanor.HiddenGame.Model.Player.Setting;

namespace Alsanor.HiddenGame.Views.Puzzle
{
	/// <summary>
	/// Hands the task's DistanceBuffer to the view and ends the game once every correct print is
	/// placed.
	/// </summary>
	public class FingerprintsPuzzleMediator : BasePuzzleMediator<FingerprintsPuzzleView, FingerprintsPuzzleConfig>
	{
		public override void OnRegister()
		{
			base.OnRegister();
			View.FingerprintDroppedSignal.AddListener(HandleFingerprintDropped);
			View.FingerprintsPuzzleCompletedSignal.AddListener(HandleViewFingerprintsPuzzleCompletedSignal);
		}

		public override void OnRemove()
		{
			base.OnRemove();
			View.FingerprintDroppedSignal.RemoveListener(HandleFingerprintDropped);
			View.FingerprintsPuzzleCompletedSignal.RemoveListener(HandleViewFingerprintsPuzzleCompletedSignal);
		}

		/// <summary>
		/// The tolerance is set before the base setup builds the view.
		/// </summary>
		protected override void SetupPuzzleView(PuzzleConfig config, Dictionary<string, Sprite> sprites)
		{
			// The cast expects the current task's item to be a FingerprintsPuzzle; any other item
			// throws InvalidCastException.
			View.DistanceBuffer = ((FingerprintsPuzzle)Player.CurrentTask.Item).DistanceBuffer;
			base.SetupPuzzleView(config, sprites);
		}

		protected override void HandlePuzzlePaused(bool pause, bool showTutorial)
		{
			base.HandlePuzzlePaused(pause, showTutorial);
			// While paused, the view returns any dragged print and blocks the file.
			View.Pause(pause);
		}

		protected override void AutoComplete()
		{
			// The view places the missing prints one by one, then its completion signal reaches
			// EndGame through the handler below.
			View.AutoComplete();
		}

		private void HandleFingerprintDropped(bool placed)
		{
			PlaySFXSignal.Dispatch(placed ? "swap_corr" : "swap_incorr");
		}

		private void HandleViewFingerprintsPuzzleCompletedSignal()
		{
			// Unsubscribed first, so any later completion dispatch cannot call EndGame again.
			View.FingerprintsPuzzleCompletedSignal.RemoveListener(HandleViewFingerprintsPuzzleCompletedSignal);
			EndGame();
		}
	}
}
