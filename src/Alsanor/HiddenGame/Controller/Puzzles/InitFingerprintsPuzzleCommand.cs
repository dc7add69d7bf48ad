/*
 * Sets up the fingerprints puzzle by reading the current task's puzzle, parsing the loaded JSON
 * config into a FingerprintsPuzzleConfig and dispatching it with the loaded sprites.
 */
using Alsanor.HiddenGame.Model.Puzzle;
using LitJson;

namespace Alsanor.HiddenGame.Controller.Puzzles
{	
	public class InitFingerprintsPuzzleCommand : InitBasePuzzleSceneCommand 
	{
		protected override Model.Player.Setting.Puzzle Puzzle 
		{
			get
			{
				return (Player.CurrentTask as Model.Player.Setting.FingerprintsPuzzleTask).Item;
			}
		}

		protected override void SetupPuzzle(PuzzleData puzzleData)
		{
			var fingerprintsPuzzleConfig = JsonMapper.ToObject<FingerprintsPuzzleConfig>(puzzleData.Config);
			SetupPuzzleViewSignal.Dispatch(fingerprintsPuzzleConfig, puzzleData.SpritesDictionary);
		}
	}
}
