namespace Alsanor.HiddenGame.Controller.GameFlow
{
    using Alsanor.HiddenGame.Model.UI;
    using System.Linq;
    using strange.extensions.command.impl;

    /// <summary>
    /// Closes a specific main view from the <see cref="UIFlowModel" />'s stack and exits the context.
    /// This is okay to call for MainViews that are not top of stack.
    /// </summary>
    public class CloseMainViewCommand : CloseCurrentMainViewCommand
    {
        [Inject]
        public MainView MainView { get; set; }

        /// <summary>
        /// The first stack entry for the injected view, wherever it sits; null if it is absent, and
        /// then nothing is closed.
        /// </summary>
        protected override MainViewVO MainViewVO {
            get
            {
                return this.UIFlowModel.MainViewStack.FirstOrDefault((mvo) => mvo.View == this.MainView);
            }
        }
    }
}
