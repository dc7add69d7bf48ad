/*
 * Shows or hides the download progress view from a progress fraction. Below 1 the view is loaded
 * additively with input disabled, but only if it is not on the main view stack yet; at 1 or above
 * it is closed only if it is present. Repeated progress updates therefore never stack a second
 * view or close a missing one.
 */
namespace Alsanor.HiddenGame.Controller.DownloadProgress
{
    using Alsanor.HiddenGame.Controller.GameFlow;
    using Alsanor.HiddenGame.Setup;
    using Alsanor.HiddenGame.Model.UI;
    using strange.extensions.command.impl;

    public class ShowDownloadProgressCommand : Command
    {
        [Inject]
        public UIFlowModel UIFlowModel { get; set; }

        [Inject]
        public LoadMainViewSignal LoadMainViewSignal { get; set; }

        [Inject]
        public CloseMainViewSignal CloseMainViewSignal { get; set; }

        [Inject]
        public float Percent { get; set; }

        public override void Execute()
        {
            // Any Percent under 1, such as 0.4, counts as still downloading; exactly 1 counts as
            // finished.
            if (this.Percent < 1)
            {
                if (this.UIFlowModel.GetContextFromMainViewStack<DownloadProgressSceneContext>() == null)
                {
                    this.LoadMainViewSignal.Dispatch(new MainViewCommandParameters(MainView.DownloadProgress, true, true));
                }
            }
            else
            {
                if (this.UIFlowModel.GetContextFromMainViewStack<DownloadProgressSceneContext>() != null)
                {
                    this.CloseMainViewSignal.Dispatch(MainView.DownloadProgress);
                }
            }
        }
    }
}
