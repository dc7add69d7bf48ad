/*
 * Sets up the assemble puzzle, which unlike the other puzzle kinds loads AssemblePuzzleData and
 * sends its collider dictionary along with the config and sprites.
 */
using LitJson;
using Alsanor.HiddenGame.Model.Puzzle;

namespace Alsanor.HiddenGame.Controller.Puzzles
{	
	public class InitAssemblePuzzleSceneCommand : InitBasePuzzleSceneCommand
	{
		
		[Inject]
		public SetupAssemblePuzzleViewSignal SetupAssemblePuzzleViewSignal { get; set; }
		
		protected override Model.Player.Setting.Puzzle Puzzle 
		{
			get
			{
				// The cast assumes the current task is an AssemblePuzzleTask; any other task type
				// makes the as-cast null.
				return (Player.CurrentTask as Model.Player.Setting.AssemblePuzzleTask).Item;
			}
		}

		protected override void SetupPuzzle(PuzzleData puzzleData)
		{
			var assemblePuzzleConfig = JsonMapper.ToObject<AssemblePuzzleConfig>(puzzleData.Config);
			// The cast to AssemblePuzzleData relies on Execute having requested that type from the
			// loader.
			SetupAssemblePuzzleViewSignal.Dispatch(assemblePuzzleConfig, puzzleData.SpritesDictionary, (puzzleData as AssemblePuzzleData).CollidersDictionary);
		}

		public override void Execute()
		{
			// Execute is replaced so the loader is asked for AssemblePuzzleData; Retain keeps the
			// command alive until HandlePuzzleLoaded calls Release.
			Retain();
			LoaderService.LoadPuzzle<AssemblePuzzleData>(Player.CurrentTask, HandlePuzzleLoaded);
		}
	}	
}
