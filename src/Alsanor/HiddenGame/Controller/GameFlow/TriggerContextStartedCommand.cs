using Alsanor.HiddenGame.Setup;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Model.Player;
using strange.extensions.command.impl;
using strange.extensions.context.api;


namespace Alsanor.HiddenGame.Controller.GameFlow
{

	/// <summary>
	/// Starts the current main view once, either right away or after the loading menu has faded out
	/// when the context asks to fade in on start.
	/// </summary>
	public class TriggerContextStartedCommand : Command
	{
		public TriggerContextStartedCommand ()
		{
		}

		[Inject]
		public UIFlowModel UIFlowModel{ get; set; }

		[Inject]
		public ContextStartedSignal ContextStartedSignal{ get; set; }

		[Inject]
		public ShowLoadingMenuSignal ShowLoadingMenuSignal{ get; set; }

		[Inject]
		public LoadingFadeoutCompletedSignal LoadingFadeoutCompletedSignal{ get; set; }

		[Inject(ContextKeys.CONTEXT)]
		public IContext Context{ get; set; }

		private HiddenBaseContext HiddenBaseContext {
			get {
				return (HiddenBaseContext)Context;
			}
		}

		public override void Execute()
		{
			if (!UIFlowModel.CurrentMainView.Started) {
				
				// clearing this because it might not be set to 0, cause it will only reset in the LoadingMenuView.
				// and the start of e.g. the MapView will have happened before the LoadingMenuView has faded out
				UIFlowModel.MainViewToLoad = null;

				if (HiddenBaseContext.FadeInOnStart) {
					// this does not stop even if the context exits
					Retain ();
					LoadingFadeoutCompletedSignal.AddListener (LoadingFadeoutCompleted);
					ShowLoadingMenuSignal.Dispatch (LoadingState.End);
				}
				else {
					ContextStarted ();
				}
			}   
		}

		/// <summary>
		/// Marks the view started before dispatching, so a re-run of Execute does nothing.
		/// </summary>
		private void ContextStarted() {
			UIFlowModel.CurrentMainView.Started = true;
			ContextStartedSignal.Dispatch (Context as HiddenBaseContext);
			Release ();
		}

		private void LoadingFadeoutCompleted()
		{
			// Removed before starting so a later fade-out does not start the view a second time.
			LoadingFadeoutCompletedSignal.RemoveListener (LoadingFadeoutCompleted);
			ContextStarted ();
		}
	}
}
