/*
 * Fails the command, which stops a command sequence at this point, in three cases: the daily
 * reward popup is already the current main view, the main menu animations have not been shown yet,
 * or a tutorial is running.
 */
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.UI;

namespace Alsanor.HiddenGame.Controller.DailyRewards
{
    public class CheckDailyRewardWhenComingFromBackground : strange.extensions.command.impl.Command
    {
        [Inject]
        public GameState GameState { get; set; }

        [Inject]
        public Model.UI.UIFlowModel UIFlowModel { get; set; }

        public override void Execute ()
        {
            bool isDailyRewardSceneVisible = UIFlowModel.CurrentMainView.View == MainView.DailyRewardsPopupScene;

            if (isDailyRewardSceneVisible == true || 
                GameState.MainMenuAnimationsShown == false ||
                GameState.TutorialRunning == true)
            {
                // In any other case the command finishes normally and lets the flow continue.
                Fail ();
            }
        }
    }
}
