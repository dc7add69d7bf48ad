/*
 * Starts a puzzle session by publishing the puzzle model in the game state, sending the
 * puzzle-start funnel event and attaching the model's elapsed-time updater to the per-frame tick.
 */
using Alsanor.HiddenGame.Constants;
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Puzzle;


namespace Alsanor.HiddenGame.Controller.Puzzles
{	
	public class StartPuzzleCommand : Command
	{
		[Inject]
		public Model.Player.Progress.Player Player { get; set; }
    
		[Inject]
		public TrackFunnelSignal TrackFunnelSignal { get; set; }

		[Inject]
		public GameState GameState { get; set; }
  
		[Inject]
		public PuzzleGameModel PuzzleGameModel { get; set; }
		
		[Inject]
		public ITickService TickService { get; set; }

		public override void Execute()
		{
			GameState.PuzzleGameModel = PuzzleGameModel;
			TrackFunnelSignal.Dispatch(FunnelType.puzzle_start.ToString(), true);
			// EndPuzzleGameCommand removes this same listener when the puzzle ends.
			TickService.FrameUpdateSignal.AddListener(PuzzleGameModel.UpdateElapsedTime);
		}
	}
}
