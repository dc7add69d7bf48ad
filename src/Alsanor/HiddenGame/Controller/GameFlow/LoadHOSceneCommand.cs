/*
 * Loads the hidden object scene, replacing the current view, holding the command until its context
 * starts and stopping the music playlist.
 */
namespace Alsanor.HiddenGame.Controller.GameFlow
{
    using Alsanor.HiddenGame.Model.UI;

    public class LoadHOSceneCommand : LoadAndRetainUntilContextStartedCommand
    {
        [Inject]
        public StopAudioPlayListSignal StopAudioPlayListSignal { get; set; }

        protected override MainView MainView { get { return MainView.HOScene; } }

        protected override bool LoadAdditively { get { return false; } }

        public override void Execute()
        {
            base.Execute();
            // The music stop is dispatched after the load request.
            this.StopAudioPlayListSignal.Dispatch("Music");
        }
    }
}
