/*
 * Test scene for the end-of-round screen. It builds an HOGameModel for a chosen scene with fixed
 * base and time scores and a high-score flag, and stores the model on the GameState from the first
 * context.
 */
using DataEncoding;
using DesignByContract;
using strange.extensions.command.impl;
using strange.extensions.injector.api;
using UnityEngine;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service;

namespace Alsanor.HiddenGame.Views.TestViews
{
    public class TestEndRoundScene : BaseTestScene
    {
        [SerializeField]
        private string _sceneToTestId = "S01E00.Scene3";
        [SerializeField]
        private int _baseScore = 12345;
        [SerializeField]
        private int _timeScore = 98765;
        [SerializeField]
        private bool _highScore = true;

        public override void SetupScene()
        {
            var hogameModel = new HOGameModel();
            hogameModel.Scene = Player.CurrentEpisode.FindItem<Scene>(_sceneToTestId);
            // Creates a fresh FindClueInSceneTask for the scene instead of looking up an existing
            // task in the episode.
            hogameModel.Task = new FindClueInSceneTask(Player.CurrentEpisode, hogameModel.Scene);
            hogameModel.BaseScore = _baseScore;
            hogameModel.TimeScore = _timeScore;
            hogameModel.IsHighScore = _highScore;
            InjectionBinderOfFirstContext.GetInstance<Model.Player.GameState>().HOGameModel = hogameModel;
        }
    }
}
