/*
 * Main-menu step that shows each scene queued in GameState.DiscoveredScenesToShow as discovered.
 * It plays only when that collection has entries, and it clears the collection once the step
 * completes.
 */
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Setting;

namespace Alsanor.HiddenGame.Controller.MainMenu
{
    public class ShowRecentlyDiscoveredSceneCommand : BaseMainMenuAnimationCommand
    {
        public ShowRecentlyDiscoveredSceneCommand()
        {
        }

        #region signals

        [Inject]
        public ShowSceneDiscoveredSignal ShowSceneDiscoveredSignal { set; get; }

        #endregion

        protected override bool ShouldPlayAnimation()
        {
            return !GameState.DiscoveredScenesToShow.IsNullOrEmptyCollection();
        }

        protected override void PerformAnimation()
        {
            // Every queued scene is dispatched at once; one completion signal then ends the whole
            // step.
            foreach (Scene scene in GameState.DiscoveredScenesToShow)
            {
                ShowSceneDiscoveredSignal.Dispatch(scene);
            }
        }

        protected override void OnAnimationCompleted()
        {
            // Not reached on an application pause, so scenes not yet shown stay queued.
            GameState.DiscoveredScenesToShow.Clear();
        }
    }
}
