/*
 * Asks the view on top of the stack to close by default; subclasses can pick another entry through
 * MainViewVO. An empty or null stack does nothing. The ExitSignal is taken from that view's own
 * context binder, so the exit is handled inside that context and not through the ExitSignal
 * injected here.
 */
namespace Alsanor.HiddenGame.Controller.GameFlow
{
    using strange.extensions.command.impl;
    using Alsanor.HiddenGame.Model.UI;

    /// <summary>
    /// Pops the current main view from the <see cref="UIFlowModel" />'s stack and exits the context.
    /// </summary>
    public class CloseCurrentMainViewCommand : Command
    {
        [Inject]
        public UIFlowModel UIFlowModel { get; set; }

        [Inject]
        public ExitSignal ExitSignal { get; set; }

        protected virtual MainViewVO MainViewVO { get { return this.UIFlowModel.CurrentMainView; } }

        public override void Execute()
        {
            if (this.UIFlowModel.MainViewStack.IsNullOrEmptyCollection())
            {
                return;
            }

            if (this.MainViewVO != null)
            {
                var exitSignal = this.MainViewVO.Context.injectionBinder.GetInstance<ExitSignal>();
                exitSignal.Dispatch();
            }
        }
    }
}
