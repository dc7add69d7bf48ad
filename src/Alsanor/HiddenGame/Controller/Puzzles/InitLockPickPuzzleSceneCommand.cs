/*
 * Sets up the lock pick puzzle by parsing the loaded JSON config into a LockPickPuzzleConfig and
 * sending it with the sprites to the puzzle view.
 */
using LitJson;
using Alsanor.HiddenGame.Model.Puzzle;

namespace Alsanor.HiddenGame.Controller.Puzzles
{	
	public class InitLockPickPuzzleSceneCommand : InitBasePuzzleSceneCommand
    {
		protected override Model.Player.Setting.Puzzle Puzzle 
		{
			get
			{
				return (Player.CurrentTask as Model.Player.Setting.LockPickPuzzleTask).Item;
			}
		}

		protected override void SetupPuzzle(PuzzleData puzzleData)
		{
			var lockPickConfig = JsonMapper.ToObject<LockPickPuzzleConfig>(puzzleData.Config);
			SetupPuzzleViewSignal.Dispatch(lockPickConfig, puzzleData.SpritesDictionary);
		}
	}
}
