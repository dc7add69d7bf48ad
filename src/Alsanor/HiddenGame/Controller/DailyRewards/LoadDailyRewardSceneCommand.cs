/*
 * Loads the daily rewards popup scene additively, on top of the scenes already loaded. It supplies
 * only the view and the additive flag to the base load command.
 */
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Model.UI;

namespace Alsanor.HiddenGame.Controller.DailyRewards
{
    public class LoadDailyRewardSceneCommand : LoadAndRetainUntilContextExitedCommand
    {
        protected override MainView MainView
        {
            get { return MainView.DailyRewardsPopupScene; }
        }

        protected override bool LoadAdditively
        {
            get { return true;}
        }
    }
}
