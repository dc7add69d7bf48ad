/*
 * Loads the global map scene, replacing the current view, and holds the command until its context
 * starts.
 */
namespace Alsanor.HiddenGame.Controller.GameFlow
{
    using Alsanor.HiddenGame.Model.UI;

    public class LoadGlobalMapSceneCommand : LoadAndRetainUntilContextStartedCommand
    {
        protected override MainView MainView { get { return MainView.GlobalMapScene; } }

        protected override bool LoadAdditively { get { return false; } }
    }
}
