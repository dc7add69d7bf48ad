/*
 * Sets up the swipe puzzle by parsing the loaded JSON config into a SwipePuzzleConfig and
 * dispatching it with the sprites to the puzzle view.
 */
using Alsanor.HiddenGame.Model.Puzzle;
using LitJson;

namespace Alsanor.HiddenGame.Controller.Puzzles
{
	public class InitSwipePuzzleSceneCommand : InitBasePuzzleSceneCommand 
	{
		protected override Model.Player.Setting.Puzzle Puzzle 
		{
			get
			{
				return (Player.CurrentTask as Model.Player.Setting.SwipePuzzleTask).Item;
			}
		}

		protected override void SetupPuzzle(PuzzleData puzzleData)
		{
			var swipePuzzleConfig = JsonMapper.ToObject<SwipePuzzleConfig>(puzzleData.Config);
			SetupPuzzleViewSignal.Dispatch(swipePuzzleConfig, puzzleData.SpritesDictionary);
		}
	}	
}
