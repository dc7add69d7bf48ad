namespace Alsanor.HiddenGame.Controller.GameFlow
{
    using Alsanor.HiddenGame.Model.UI;

    /// <summary>
    /// Loads the start scene once the root context has started and waits for its context to start.
    /// </summary>
    public class LoadStartSceneCommand : LoadAndRetainUntilContextStartedCommand
    {
        protected override MainView MainView { get { return MainView.StartScene; } }

        protected override bool LoadAdditively { get { return false; } }
    }
}
