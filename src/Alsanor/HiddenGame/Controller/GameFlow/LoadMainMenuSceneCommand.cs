/*
 * Loads the main menu scene, replacing the current view, and holds the command until its context
 * starts. It also refreshes configs and processes server-side commands.
 */
namespace Alsanor.HiddenGame.Controller.GameFlow
{
    using Alsanor.HiddenGame.Model.UI;
    using Alsanor.HiddenGame.Service;
    using Alsanor.HiddenGame.Constants;

    public class LoadMainMenuSceneCommand : LoadAndRetainUntilContextStartedCommand
    {
        [Inject]
        public RefreshConfigsSignal RefreshConfigsSignal { get; set; }

        [Inject]
        public ProcessSbsCommandsSignal ProcessSbsCommandsSignal { get; set; }

        protected override MainView MainView { get { return MainView.MainMenuScene; } }

        protected override bool LoadAdditively { get { return false; } }

        public override void Execute()
        {
            base.Execute();

            // Both signals are dispatched right after the load request, without waiting for the
            // menu's context to start.
            this.RefreshConfigsSignal.Dispatch();
            this.ProcessSbsCommandsSignal.Dispatch();
        }
    }
}
