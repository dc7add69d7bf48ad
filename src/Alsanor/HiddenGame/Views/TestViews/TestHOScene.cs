/*
 * Test scene for a hidden-object scene. SetupScene makes the chosen scene current, creating one
 * when the episode lacks it, sets its total score and optionally selects a task on it. StartScene
 * then dispatches either the task signal or the plain scene signal, with the first three commands
 * of that sequence removed.
 */
using System;
using System.Collections.Generic;
using DataEncoding;
using DesignByContract;
using strange.extensions.command.impl;
using UnityEngine;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service;

namespace Alsanor.HiddenGame.Views.TestViews
{
    public class TestHOScene : BaseTestScene
    {

        /// <summary>
        /// The pattern accepts only "scene" followed by a single digit from 1 to 5.
        /// </summary>
        [Regex(@"^(?<sceneId>scene[1-5]{1})$", "e.g: scene1")]
        [SerializeField]
        private string _sceneToTestId;
        [SerializeField]
        private string _taskId;
        [SerializeField]
        private List<int> _masteryToTest;
        [SerializeField]
        private int _scoreToUseForTest = 0;

        public override void SetupScene()
        {
            Player.CurrentScene = Player.CurrentEpisode.FindItem<Scene>(_sceneToTestId);

            if (Player.CurrentScene == null)
            {
                AlsanorDebug.LogWarning(string.Format("Scene ({0}) not found in Episode, will create one for testing.", _sceneToTestId));
                Player.CurrentScene = new Scene(Player.CurrentEpisode, _sceneToTestId);
            }

            Player.CurrentScene.Progress.TotalScore = _scoreToUseForTest;
            if (!string.IsNullOrEmpty(_taskId))
            {
                // Only a task whose item is the current scene is accepted. No match leaves
                // CurrentTask null, and StartScene then plays the scene without a task.
                Player.CurrentTask = Player.CurrentEpisode.Tasks.Find(t => t.Id == _taskId && t.Item == Player.CurrentScene);
            }
        }

        public override void StartScene()
        {
            if (Player.CurrentTask != null)
            {
                // Progress is reset, so the task starts fresh even if the saved player already has
                // progress on it.
                Player.CurrentTask.Progress.Reset();
                DispatchSignalForCommandSequenceWithoutInitialCommands<TryDoFindClueInSceneTaskSignal, ITask>(Player.CurrentTask, 3);
            }
            else
            {
                DispatchSignalForCommandSequenceWithoutInitialCommands<TryPlayHOSceneSignal, Scene>(Player.CurrentScene, 3);
            }
        }
    }
}
