/*
 * Finishes closing a context. When the context asks for a fade on exit and another view is waiting
 * to load, the command retains itself and waits for the loading screen to finish fading in;
 * otherwise it finishes at once. Finishing removes the view from the stack, deactivates and
 * destroys its root object, and unblocks input on the topmost view below that is not StayOnTop. It
 * then dispatches ContextExitedSignal, which LoadMainViewCommand waits for before loading the next
 * view.
 */
namespace Alsanor.HiddenGame.Controller.GameFlow
{
    using UnityEngine;
    using Alsanor.HiddenGame.Model.UI;
    using strange.extensions.context.api;
    using strange.extensions.command.impl;
    using Alsanor.HiddenGame.Setup;

    public class TriggerContextExitedCommand : Command
    {
        [Inject]
        public ContextExitedSignal ContextExitedSignal { get; set; }

        [Inject]
        public UIFlowModel UIFlowModel { get; set; }

        [Inject]
        public SetUIEventStateSignal SetUIEventStateSignal { get; set; }

        [Inject]
        public ShowLoadingMenuSignal ShowLoadingMenuSignal { get; set; }

        [Inject]
        public LoadingFadeinCompletedSignal LoadingFadeinCompletedSignal { get; set; }

        [Inject(ContextKeys.CONTEXT)]
        public IContext Context { get; set; }

        private HiddenBaseContext HiddenBaseContext { get { return (HiddenBaseContext)this.Context; } }

        public override void Execute()
        {
            // The loading screen is shown only when both the context wants a fade and a next view
            // is pending; otherwise there is nothing to cover.
            if (this.HiddenBaseContext.FadeOutOnExit == true && this.UIFlowModel.MainViewToLoad != null)
            {
                this.Retain();
                this.LoadingFadeinCompletedSignal.AddListener(ContextExited);
                this.ShowLoadingMenuSignal.Dispatch(this.UIFlowModel.LoadingState);
            }
            else
            {
                ContextExited();
            }

        }

        private void ContextExited()
        {
            // Removing the listener also covers the direct path, where none was added.
            this.LoadingFadeinCompletedSignal.RemoveListener(ContextExited);
            this.UIFlowModel.RemoveMainViewVOFromStack(this.HiddenBaseContext.MainView);
            // Deactivating first hides the root at once, since Destroy only takes effect at the
            // end of the frame.
            this.HiddenBaseContext.ContextViewGO.SetActive(false);
            UnityEngine.Object.Destroy(this.HiddenBaseContext.ContextViewGO);
            this.EnableInputForUnderlyingView();
            // The signal goes out after the stack entry is removed, so listeners see the stack
            // without the exited view.
            this.ContextExitedSignal.Dispatch(this.HiddenBaseContext);
            this.Release();
        }

        private void EnableInputForUnderlyingView()
        {
            for (int i = this.UIFlowModel.MainViewStack.Count - 1; i >= 0; i--)
            {
                var mvo = this.UIFlowModel.MainViewStack[i];
                if (!mvo.Context.StayOnTop)
                {
                    this.SetUIEventStateSignal.Dispatch(mvo.ContextViewGO, true);
                    break;
                }
            }
        }
    }
}
