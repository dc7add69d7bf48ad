/*
 * Loads a Unity scene named after a MainView value asynchronously, holding back its activation
 * until the view it replaces has exited. Execute ignores a request for the view already pending in
 * MainViewToLoad; otherwise it retains the command and runs TryLoadMainView. On a replacing load
 * with a current view, that method closes the current view and runs again when the matching
 * ContextExitedSignal arrives. Once no view is left in the way, LoadMainView lets the scene
 * activate, and the command releases when ContextStartedSignal reports the new view.
 */
namespace Alsanor.HiddenGame.Controller.GameFlow
{
    using Alsanor.HiddenGame.Model.UI;
    using strange.extensions.command.impl;
    using UnityEngine;
    using Alsanor.HiddenGame.Setup;

    /// <summary>
    /// Carries the view to load, whether to add it on top of the current one, and whether to block
    /// input to the view beneath.
    /// </summary>
    public class MainViewCommandParameters
    {
        public MainView mainView;
        public bool additively;
        public bool disableInput;

        public MainViewCommandParameters(MainView mainView, bool loadAdditively, bool disableInput)
        {
            this.additively = loadAdditively;
            this.disableInput = disableInput;
            this.mainView = mainView;
        }

        public override string ToString()
        {
            // A replacing load of HOScene without input blocking prints as "HOScene:replacing/".
            return string.Format("{0}:{1}/{2}", this.mainView, this.additively ? "additively" : "replacing", this.disableInput ? "disablesInputForViewsBelow" : string.Empty);
        }
    }

    public class LoadMainViewCommand : Command
    {
        [Inject]
        public MainViewCommandParameters Parameters { get; set; }

        [Inject]
        public UIFlowModel UIFlowModel { get; set; }

        [Inject]
        public ContextStartedSignal ContextStartedSignal { get; set; }

        [Inject]
        public ContextExitedSignal ContextExitedSignal { get; set; }

        [Inject]
        public CloseCurrentMainViewSignal CloseCurrentMainViewSignal { get; set; }

        [Inject]
        public SetUIEventStateSignal SetUIEventStateSignal { get; set; }

        /// <summary>
        /// The view whose exit is awaited before the load may continue.
        /// </summary>
        private MainView _previousMainView;
        /// <summary>
        /// Started only once per command and reused when TryLoadMainView runs again after an exit.
        /// </summary>
        private AsyncOperation _loadingOperation;

        public override void Execute()
        {
            // A repeat request for the view already being loaded returns without retaining, so two
            // loads of it never run side by side.
            if (Parameters.mainView == this.UIFlowModel.MainViewToLoad)
            {
                return;
            }

            this.Retain();
            this.TryLoadMainView();
        }

        private void TryLoadMainView()
        {
            this.UIFlowModel.MainViewToLoad = Parameters.mainView;

            // In case timer checks and shows and closes a popup, it will pass this early return:
            if (this._loadingOperation == null)
            {
                AlsanorDebug.Trace(Parameters.mainView);
                
                // The scene name is the enum value's name, for example MainView.HOScene loads the
                // scene called HOScene.
                if (Parameters.additively) this._loadingOperation = Application.LoadLevelAdditiveAsync(Parameters.mainView.ToString());
                else this._loadingOperation = Application.LoadLevelAsync(Parameters.mainView.ToString());
                
                // Turning off allowSceneActivation lets the scene finish loading in the background
                // but keeps it from starting until LoadMainView turns activation back on.
                this._loadingOperation.allowSceneActivation = false;
            }

            // And if this happens, it will hit the following Close operation through the signal:
            if (this.UIFlowModel.CurrentMainView.View != MainView.None && !Parameters.additively)
            {
                // After each exit this check runs again, so a replacing load keeps closing the
                // current view one at a time until the current view is None.
                this._previousMainView = this.UIFlowModel.CurrentMainView.View;
                // Timing is a problem here: If the closingMainView calls the ExitSignal before the loadingMainView subscribes to the ContextStartedSignal,
                // the loadingMainView will never start. Since the CommandPool is/work async and pretty obscure, you have to subscribe to the ContextExitedSignal
                // of the closingMainView and load it after that...
                this.ContextExitedSignal.AddListener(HandleContextExited);
                this.CloseCurrentMainViewSignal.Dispatch();
            }
            else
            {
                this.LoadMainView();
            }

        }

        public void LoadMainView()
        {
            // The listener is added before activation is allowed, so the new context cannot start
            // unheard.
            this.ContextStartedSignal.AddListener(HandleContextStarted);

            if (Parameters.additively && Parameters.disableInput)
            {
                this.DisableInputForUnderlyingView();
            }

            this._loadingOperation.allowSceneActivation = true;
        }

        void DisableInputForUnderlyingView()
        {
            // Walks the stack from the top and blocks input only on the first view whose context
            // is not StayOnTop. With a stack of Map then a StayOnTop overlay, Map is disabled and
            // the overlay keeps input.
            for (int i = this.UIFlowModel.MainViewStack.Count - 1; i >= 0; i--)
            {
                var mvo = this.UIFlowModel.MainViewStack[i];
                if (!mvo.Context.StayOnTop)
                {
                    this.SetUIEventStateSignal.Dispatch(mvo.ContextViewGO, false);
                    break;
                }
            }
        }

        private void HandleContextStarted(HiddenBaseContext context)
        {
            AlsanorDebug.Trace(Parameters.mainView, context.MainView);
            // Contexts of other views starting in the meantime are ignored; the command releases
            // only for its own view.
            if (context.MainView == Parameters.mainView)
            {
                this.ContextStartedSignal.RemoveListener(HandleContextStarted);
                this.Release();
            }
        }

        private void HandleContextExited(HiddenBaseContext context)
        {
            // The exit of any other view is ignored, and the listener is removed before loading
            // resumes so it cannot fire twice.
            if (context.MainView == this._previousMainView)
            {
                this.ContextExitedSignal.RemoveListener(HandleContextExited);
                TryLoadMainView();
            }
        }
    }
}
