/*
 * Sets up the take fingerprints puzzle by parsing the loaded JSON config into a
 * TakeFingerprintsPuzzleConfig and sending it, with the loaded sprites, to the puzzle view.
 */
using Alsanor.HiddenGame.Model.Puzzle;
using LitJson;

namespace Alsanor.HiddenGame.Controller.Puzzles
{	
	public class InitTakeFingerprintsPuzzleCommand : InitBasePuzzleSceneCommand 
	{
		protected override Model.Player.Setting.Puzzle Puzzle 
		{
			get
			{
				return (Player.CurrentTask as Model.Player.Setting.TakeFingerprintsPuzzleTask).Item;
			}
		}

		protected override void SetupPuzzle(PuzzleData puzzleData)
		{
			var takeFingerprintsPuzzleConfig = JsonMapper.ToObject<TakeFingerprintsPuzzleConfig>(puzzleData.Config);
			SetupPuzzleViewSignal.Dispatch(takeFingerprintsPuzzleConfig, puzzleData.SpritesDictionary);
		}
	}
}
