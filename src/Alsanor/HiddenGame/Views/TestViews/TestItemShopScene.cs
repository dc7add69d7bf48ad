/*
 * Test scene for the item shop that adds no setup or start step of its own. OpenedTab holds a shop
 * category and defaults to Energy.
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
    public class TestItemShopScene : BaseTestScene
    {

        public ItemShopProductCategory OpenedTab = ItemShopProductCategory.Energy;
        public override void SetupScene()
        {
        }

        public override void StartScene()
        {
        }

    }
}
