/*
 * Test scene for the main menu. It adds no scene setup, and its LoadEpisode override only calls
 * the base, which binds and dispatches the episode loading signal for _episodeId.
 */
using UnityEngine;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Controller.Offers;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Model.Tutorial;
using Alsanor.HiddenGame.Controller.Tutorial;
using Alsanor.HiddenGame.Model.HOGame;

namespace Alsanor.HiddenGame.Views.TestViews
{
    public class TestMainMenu : BaseTestScene
    {
        public override void LoadEpisode()
        {
            base.LoadEpisode();
        }

        public override void SetupScene()
        {
        }
    }
}
