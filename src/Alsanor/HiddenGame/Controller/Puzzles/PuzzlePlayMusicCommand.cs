/*
 * Starts the puzzle music by dispatching its signal; the command holds no state and finishes at
 * once.
 */
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Setup;
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Model.Player.Progress;
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Puzzles
{	
	public class PuzzlePlayMusicCommand : Command
    {
		[Inject]
		public StartPuzzleMusicSignal StartPuzzleMusicSignal { get; set; }
		
		public override void Execute()
		{
			StartPuzzleMusicSignal.Dispatch();
		}
    }
}
