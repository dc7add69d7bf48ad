/*
 * Loads a main view and keeps the command alive until a chosen context signal reports that same
 * view. Execute retains the command, subscribes, then dispatches the load. The handler
 * unsubscribes and releases on a match, and Fail also unsubscribes. Subclasses supply the signal,
 * the view and whether to load additively; input for the views below is disabled unless
 * DisableInput is overridden.
 */
namespace Alsanor.HiddenGame.Controller.GameFlow
{
    using strange.extensions.command.impl;
    using Alsanor.HiddenGame.Model.UI;
    using Alsanor.HiddenGame.Setup;

    public abstract class BaseLoadAndRetainUntilContextActionCommand : Command
    {
        [Inject]
        public LoadMainViewSignal LoadMainViewSignal { get; set; }
        protected virtual bool DisableInput { get { return true; } }

        protected abstract ContextActionSignal ContextActionSignal { get; }
        protected abstract MainView MainView { get; }
        protected abstract bool LoadAdditively { get; }

        public override void Execute()
        {
            this.Retain();
            // Subscribing before the load is dispatched means a signal raised during the load
            // itself is not missed.
            this.ContextActionSignal.AddListener(HandleContextAction);
            this.LoadMainViewSignal.Dispatch(new MainViewCommandParameters(this.MainView, this.LoadAdditively, this.DisableInput));
        }

        protected virtual void HandleContextAction(HiddenBaseContext context)
        {
            // Signals from other views' contexts are ignored, and the command stays retained.
            if (context.MainView == this.MainView)
            {
                this.RemoveListeners();
                this.Release();
            }
        }

        public override void Fail()
        {
            this.RemoveListeners();

            base.Fail();
        }

        protected void RemoveListeners()
        {
            this.ContextActionSignal.RemoveListener(HandleContextAction);
        }
    }
}
