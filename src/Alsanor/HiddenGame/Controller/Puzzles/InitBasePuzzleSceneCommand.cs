/*
 * Shared setup for puzzle scenes: Execute retains the command and asks the loader for the current
 * task's puzzle data, and HandlePuzzleLoaded either fills the reward values and hands the data to
 * the subclass's SetupPuzzle, or logs a warning and arranges for the puzzle to end as soon as it
 * starts. Release runs on both paths.
 */
using strange.extensions.command.impl;
using System;
using Alsanor.HiddenGame.Model.Puzzle;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.Services.ErrorAnalytics;
using UnityEngine;
using System.Collections.Generic;

namespace Alsanor.HiddenGame.Controller.Puzzles
{
	public abstract class InitBasePuzzleSceneCommand : Command
    {
		protected abstract Model.Player.Setting.Puzzle Puzzle { get; }
		
		[Inject]
		public Model.Player.Progress.Player Player { get; set; }
		
		[Inject]				
		public ILoaderService LoaderService { get; set; }
		
		[Inject]
		public SetupPuzzleViewSignal SetupPuzzleViewSignal { get; set; }
		
		[Inject]
		public StartPuzzleSignal StartPuzzleSignal { get; set; }
		
		[Inject]
		public EndPuzzleSignal EndPuzzleSignal { get; set; }

	    [Inject]
	    public PuzzleGameModel PuzzleGameModel { get; set; }
		
		public override void Execute ()
		{
			Retain();
			LoaderService.LoadPuzzle<PuzzleData>(Player.CurrentTask, HandlePuzzleLoaded);
		}

		protected void HandlePuzzleLoaded(PuzzleData puzzleData)
		{
			// When puzzleData tests false, the failure branch runs instead of setup.
			if (puzzleData)
			{
				InitPuzzleRewards();
				SetupPuzzle(puzzleData);
			}
			else
			{
				const string message = "Could not load puzzle data, will skip puzzle";
				var data = new Dictionary<string, object>
				{
					{ "task", Player.CurrentTask.CompleteId }
				};
				
				Log.Warning(message, null, data);

				// PuzzlePlayGameCommand adds its EndPuzzleSignal listener before dispatching
				// StartPuzzleSignal, so SkipPuzzle's end dispatch is caught and the sequence goes
				// on as if the puzzle had been solved.
				StartPuzzleSignal.AddListener(SkipPuzzle);
			}
			
			Release();
		}

		private void SkipPuzzle()
		{
			// The listener removes itself first, so the skip fires once only.
			StartPuzzleSignal.RemoveListener(SkipPuzzle);
			EndPuzzleSignal.Dispatch();
		}

		private void InitPuzzleRewards()
		{
            PuzzleGameModel.StartEnergyReward = Puzzle.BonusEnergyReward;
            // The cast makes this a float division: a 60 second limit with 5 bonus energy gives 12
            // seconds per energy point.
            PuzzleGameModel.TimePerEnergy = (float)Puzzle.TimeLimitInSeconds / Puzzle.BonusEnergyReward;
		}

		protected abstract void SetupPuzzle(PuzzleData puzzleData);
	}
}
