/*
 * Runs the puzzle itself inside the command sequence: it stays retained, listens for quit and end,
 * then starts the puzzle. Ending plays the victory jingle and lets the sequence continue; quitting
 * fails the sequence and returns to the main menu.
 */
using Alsanor.HiddenGame.Setup;
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.Services.ErrorAnalytics;
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Puzzles
{	
	public class PuzzlePlayGameCommand : Command
    {
		[Inject]
		public StartPuzzleSignal StartPuzzleSignal { get; set; }
		
		[Inject]
		public EndPuzzleSignal EndPuzzleSignal { get; set; }

		[Inject]
		public PlayJingleSignal PlayJingleSignal { get; set; }

		[Inject]
		public QuitPuzzleSignal QuitPuzzleSignal { get; set; }

		[Inject]
		public LoadMainMenuSceneSignal LoadMainMenuSceneSignal { get; set; }

        [Inject]
        public Model.Player.Progress.Player Player { get; set; }

        [Inject]
        public GameState GameState { get; set; }
		
		public override void Execute()
		{
			Retain();
			// Listeners are added before StartPuzzleSignal is dispatched, so an end sent straight
			// from a start listener is not missed.
			QuitPuzzleSignal.AddListener(HandlePuzzleQuit);
			EndPuzzleSignal.AddListener(HandlePuzzleEnd);
			StartPuzzleSignal.Dispatch();
		}
		
		private void HandlePuzzleQuit()
		{
            Player.QuitGameplayInCurrentSession = true;
			// Clearing the model undoes the assignment made in StartPuzzleCommand.
			GameState.PuzzleGameModel = null;
			RemoveListeners();
			// Fail stops the rest of the sequence, so the later steps do not run after a quit.
			Fail();
			
			LoadMainMenuSceneSignal.Dispatch();
		}
		
		private void HandlePuzzleEnd()
		{
			RemoveListeners();
			PlayJingleSignal.Dispatch("jingle_generic_puzzle_victory");
			// Release lets the sequence move on to its next command.
			Release();
		}
		
		private void RemoveListeners()
		{
			QuitPuzzleSignal.RemoveListener(HandlePuzzleQuit);
			EndPuzzleSignal.RemoveListener(HandlePuzzleEnd);
		}
    }
}
