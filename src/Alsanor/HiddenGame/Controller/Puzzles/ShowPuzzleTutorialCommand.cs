/*
 * Shows the tutorial for the current puzzle kind and keeps the command retained until the tutorial
 * reports completion. Tutorials shown are remembered per task type name, so each puzzle kind
 * counts as first-time only once.
 */
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Setup;
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Model.Player.Progress;
using strange.extensions.command.impl;


namespace Alsanor.HiddenGame.Controller.Puzzles
{	
	public class ShowPuzzleTutorialCommand : Command
    {
		[Inject]
		public ShowPuzzleTutorialSignal ShowPuzzleTutorialSignal { get; set; }
		
		[Inject]
		public PuzzleTutorialCompletedSignal PuzzleTutorialCompletedSignal { get; set; }
		
		[Inject]
		public Model.Player.Progress.Player Player { get; set; }

		[Inject]
		public TrackFunnelSignal TrackFunnelSignal { get; set; }

		[Inject]
		public GameSettings GameSettings { get; set; }
		
		public override void Execute()
		{
			Retain();
			// First-time is worked out before the name is recorded; swapping these two lines would
			// make it always false.
			var firstTimePlayed = !Player.ShownPuzzleTutorials.Contains(Player.CurrentTask.GetType().ToString());
			Player.ShownPuzzleTutorials.AddIfNotAlreadyPresent(Player.CurrentTask.GetType().ToString());

			PuzzleTutorialCompletedSignal.AddListener(PuzzleTutorialCompleted);
			// The tutorial is always shown; the flag only tells the view whether this is the first
			// time.
			ShowPuzzleTutorialSignal.Dispatch(firstTimePlayed);

			if (firstTimePlayed)
			{
				// The tutorial funnel start is tracked only on a first showing.
				TrackFunnelSignal.Dispatch(Constants.FunnelType.puzzle_tutorial_start.ToString(), true);
			}
		}
		
		private void PuzzleTutorialCompleted()
		{
			// The listener is removed before Release so a later completion signal cannot release
			// this command again.
			PuzzleTutorialCompletedSignal.RemoveListener(PuzzleTutorialCompleted);
			Release();
		}
    }
}
