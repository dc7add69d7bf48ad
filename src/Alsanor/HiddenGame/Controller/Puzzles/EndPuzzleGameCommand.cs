/*
 * Closes a puzzle session by sending the puzzle-complete funnel event and detaching the model's
 * elapsed-time updater from the per-frame tick, which StartPuzzleCommand attached.
 */
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Model.Puzzle;


namespace Alsanor.HiddenGame.Controller.Puzzles
{	
	public class EndPuzzleGameCommand : Command
	{
		[Inject]
		public ITickService TickService { get; set; }

		[Inject]
		public PuzzleGameModel PuzzleGameModel { get; set; }
		
		[Inject]
		public TrackFunnelSignal TrackFunnelSignal { get; set; }

		public override void Execute()
		{
			TrackFunnelSignal.Dispatch(Constants.FunnelType.puzzle_complete.ToString(), true);
			TickService.FrameUpdateSignal.RemoveListener(PuzzleGameModel.UpdateElapsedTime);
		}
	}	
}
