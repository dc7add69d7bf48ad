/*
 * Sets up the timing puzzle by parsing the loaded JSON config into a TimingPuzzleConfig and
 * dispatching it with the sprites to the puzzle view.
 */
using Alsanor.HiddenGame.Model.Puzzle;
using LitJson;

namespace Alsanor.HiddenGame.Controller.Puzzles.Timing
{	
	public class InitTimingPuzzleSceneCommand : InitBasePuzzleSceneCommand 
	{
		protected override Model.Player.Setting.Puzzle Puzzle 
		{
			get
			{
				return (Player.CurrentTask as Model.Player.Setting.TimingPuzzleTask).Item;
			}
		}

		protected override void SetupPuzzle(PuzzleData puzzleData)
		{
			var timingPuzzleConfig = JsonMapper.ToObject<TimingPuzzleConfig>(puzzleData.Config);			
			SetupPuzzleViewSignal.Dispatch(timingPuzzleConfig, puzzleData.SpritesDictionary);
		}
	}	
}
