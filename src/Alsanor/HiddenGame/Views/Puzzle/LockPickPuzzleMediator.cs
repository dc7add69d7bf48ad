/*
 * Drives the lock-pick puzzle: the view reports pressed pins by index, and the mediator checks
 * each against the current task's sequence. A correct press raises the pin and says whether it
 * finishes the sequence. A wrong press resets progress and drops every pin. The view's completion
 * signal ends the game.
 */
using System.Collections.Generic;
using UnityEngine;
using Alsanor.HiddenGame.Model.Puzzle;
using Alsanor.HiddenGame.Model.Player.Setting;

namespace Alsanor.HiddenGame.Views.Puzzle
{
	/// <summary>
	/// The lock opens when its pins are pressed in the task's Sequence order; a wrong pin drops
	/// every raised pin and the order starts over.
	/// </summary>
	public class LockPickPuzzleMediator : BasePuzzleMediator<LockPickPuzzleView, LockPickPuzzleConfig>
	{
		/// <summary>
		/// Count of sequence entries matched so far, which is also the index of the next expected
		/// pin.
		/// </summary>
		private int _correctInputs;

		private LockPickPuzzle CurrentPuzzle
		{
			get { return (LockPickPuzzle)Player.CurrentTask.Item; }
		}

		public override void OnRegister()
		{
			base.OnRegister();
			View.PinClickedSignal.AddListener(HandlePinClicked);
			View.LockPickPuzzleCompletedSignal.AddListener(HandleViewLockPickPuzzleCompletedSignal);
		}

		public override void OnRemove()
		{
			base.OnRemove();
			View.PinClickedSignal.RemoveListener(HandlePinClicked);
			View.LockPickPuzzleCompletedSignal.RemoveListener(HandleViewLockPickPuzzleCompletedSignal);
		}

		protected override void SetupPuzzleView(PuzzleConfig config, Dictionary<string, Sprite> sprites)
		{
			base.SetupPuzzleView(config, sprites);
			View.SetupPins(CurrentPuzzle.NumberOfInput);
		}

		protected override void HandlePuzzlePaused(bool pause, bool showTutorial)
		{
			base.HandlePuzzlePaused(pause, showTutorial);
			View.Pause(pause);
		}

		protected override void AutoComplete()
		{
			View.AutoComplete(CurrentPuzzle.Sequence);
		}

		private void HandlePinClicked(int pinIndex)
		{
			var sequence = CurrentPuzzle.Sequence;

			// The view stops reporting presses once unlocked, so this index stays in range; for
			// sequence [2,0,1], pressing 2, 0, 1 reaches 3 and unlocks.
			if (sequence[_correctInputs] == pinIndex)
			{
				_correctInputs++;
				PlaySFXSignal.Dispatch("swap_corr");
				View.ShowPinCorrect(pinIndex, _correctInputs >= sequence.Count);
			}
			else
			{
				_correctInputs = 0;
				PlaySFXSignal.Dispatch("swap_incorr");
				View.ShowPinWrong(pinIndex);
			}
		}

		private void HandleViewLockPickPuzzleCompletedSignal()
		{
			// Unsubscribing first means a second completion dispatch cannot end the game twice.
			View.LockPickPuzzleCompletedSignal.RemoveListener(HandleViewLockPickPuzzleCompletedSignal);
			EndGame();
		}
	}
}
