/*
 * Test scene for a rotating-tiles puzzle. It makes current the task with the given id whose item
 * is a Puzzle, then dispatches the puzzle task signal with the first three commands of its
 * sequence removed.
 */
using DataEncoding;
using DesignByContract;
using strange.extensions.command.impl;
using UnityEngine;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service;

namespace Alsanor.HiddenGame.Views.TestViews
{
    public class TestPuzzleScene : BaseTestScene
    {
        [SerializeField]
        private string _taskId = "PuzzleTask";

        public override void SetupScene()
        {
            // No match leaves CurrentTask null, and StartScene passes that null on to the signal.
            Player.CurrentTask = Player.CurrentEpisode.Tasks.Find(t => t.Id == _taskId && t.Item is Model.Player.Setting.Puzzle);
        }

        public override void StartScene()
        {
            DispatchSignalForCommandSequenceWithoutInitialCommands<TryDoRotatingTilesPuzzleTaskSignal, ITask>(Player.CurrentTask, 3);
        }
    }
}
