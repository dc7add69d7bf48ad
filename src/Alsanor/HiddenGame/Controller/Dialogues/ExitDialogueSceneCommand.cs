using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Model.UI;

namespace Alsanor.HiddenGame.Controller.Dialogues
{	
	/// <summary>
	/// Closes the dialogue scene's entry taken from the main view stack, which is not necessarily
	/// the current main view.
	/// </summary>
	public class ExitDialogueSceneCommand : CloseCurrentMainViewCommand
	{
		protected override MainViewVO MainViewVO {
			get { return this.UIFlowModel.GetMainViewVOFromMainViewStack (MainView.DialogueScene); }
		}
	}
}
