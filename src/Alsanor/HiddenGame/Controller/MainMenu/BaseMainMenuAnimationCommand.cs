/*
 * Base for main-menu animation steps. Execute asks the subclass whether there is anything to show.
 * If not, the command finishes at once and the sequence moves on. If so, it retains itself,
 * listens for the next-animation and pause signals, disables UI events on a non-main-menu context
 * view, and starts the animation. Completion calls OnAnimationCompleted, then unhooks and
 * releases. A pause unhooks and fails without calling OnAnimationCompleted, so pending state that
 * subclasses clear there is kept.
 */
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.UI;
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Setup;

namespace Alsanor.HiddenGame.Controller.MainMenu
{
	public abstract class BaseMainMenuAnimationCommand : Command
	{
		protected BaseMainMenuAnimationCommand ()
		{
		}

		#region Properties

		[Inject]
		public GameState GameState { get; set; }
        
        [Inject]
        public ShowNextMainMenuAnimationSignal ShowNextMainMenuAnimationSignal { set; get; }
        
        [Inject]
        public ApplicationPausedSignal ApplicationPausedSignal { set; get; }
        
        [Inject]
		public SetUIEventStateSignal SetUIEventStateSignal { set; get; }
        
        [Inject]
		public UIFlowModel UIFlowModel { get; set; }

		#endregion

		public override void Execute ()
		{
			// With nothing to show there is no Retain, so the command finishes immediately.
			if (ShouldPlayAnimation ()) {
                Retain ();
				// The listeners are attached before PerformAnimation, so a completion dispatched
				// during the animation call is still caught.
				ShowNextMainMenuAnimationSignal.AddListener (OnShowNextMainMenuAnimation);
				ApplicationPausedSignal.AddListener (OnApplicationPaused);

                // ContextViewGO is tested through its bool conversion, so a missing context object
                // skips the dispatch; false turns UI events off during the animation.
                if ( UIFlowModel.CurrentMainView.View != MainView.MainMenuScene && UIFlowModel.CurrentMainView.ContextViewGO )
				    SetUIEventStateSignal.Dispatch (UIFlowModel.CurrentMainView.ContextViewGO , false);

				PerformAnimation ();
			}
		}

		void OnApplicationPaused ()
		{
			CleanUpSignals ();
			// A pause ends the step without OnAnimationCompleted, so data such as lists of things
			// to show is not cleared.
			Fail ();
		}

		void OnShowNextMainMenuAnimation ()
		{
			// The subclass clears its state before the listeners are removed and the command is
			// released.
			OnAnimationCompleted ();
            CleanUpSignals ();
			Release ();
		}

		void CleanUpSignals ()
		{
			ShowNextMainMenuAnimationSignal.RemoveListener (OnShowNextMainMenuAnimation);
			ApplicationPausedSignal.RemoveListener (OnApplicationPaused);
			
			// The condition is evaluated again here, so events are re-enabled only on a view that
			// still qualifies at cleanup.
			if ( UIFlowModel.CurrentMainView.View != MainView.MainMenuScene && UIFlowModel.CurrentMainView.ContextViewGO )
                SetUIEventStateSignal.Dispatch (UIFlowModel.CurrentMainView.ContextViewGO , true);
		}

		protected abstract bool ShouldPlayAnimation ();

		protected abstract void PerformAnimation ();

		protected abstract void OnAnimationCompleted ();
	}
}
