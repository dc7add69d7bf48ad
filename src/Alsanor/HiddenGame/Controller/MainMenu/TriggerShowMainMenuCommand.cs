/*
 * Shows the main menu. If the main menu scene is already on the main view stack, it fades to black
 * and shows the menu behind the loading screen instead of reloading the scene. Otherwise it falls
 * back to the scene load of LoadMainMenuSceneCommand.
 */
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Model.UI;

namespace Alsanor.HiddenGame.Controller.MainMenu
{
	public class TriggerShowMainMenuCommand : LoadMainMenuSceneCommand
	{
		[Inject]
		public ShowMainMenuSignal ShowMainMenuSignal { get; set; }

		[Inject]
		public ShowLoadingMenuSignal ShowLoadingMenuSignal { get; set; }

		[Inject]
		public LoadingFadeoutCompletedSignal LoadingFadeoutCompletedSignal { get; set; }

		[Inject]
		public LoadingFadeinCompletedSignal LoadingFadeinCompletedSignal { get; set; }

		[Inject]
		public UIFlowModel UIFlowModel { get; set; }
		
		public override void Execute ()
		{
			// A non-null entry means the scene is already loaded. Retain keeps the command alive
			// across the two asynchronous fade callbacks until FadedIn calls Release.
			if (UIFlowModel.GetMainViewVOFromMainViewStack (MainView.MainMenuScene) != null)
            {
				Retain();
				LoadingFadeinCompletedSignal.AddListener(FadedOut);
				ShowLoadingMenuSignal.Dispatch(LoadingState.FadeToBlack);
			}
			else
			{
				base.Execute();  
			}
		}

		/// <summary>
		/// Runs once the fade to black completes. The listener is removed first so it fires only
		/// once. The fadeout listener is registered before LoadingState.End is dispatched so that
		/// completion cannot be missed.
		/// </summary>
		private void FadedOut()
		{
			LoadingFadeinCompletedSignal.RemoveListener(FadedOut);
			LoadingFadeoutCompletedSignal.AddListener(FadedIn);
			ShowMainMenuSignal.Dispatch (true);
			ShowLoadingMenuSignal.Dispatch(LoadingState.End);
		}

		/// <summary>
		/// Final step of the retained path: it unhooks itself and releases the command.
		/// </summary>
		private void FadedIn()
		{
			LoadingFadeoutCompletedSignal.RemoveListener(FadedIn);

			Release();
		}

	}
}
