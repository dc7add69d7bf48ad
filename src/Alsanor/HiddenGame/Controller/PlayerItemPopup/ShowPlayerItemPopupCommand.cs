/*
 * Loads the player item popup scene additively through the load-and-retain base command, then
 * configures its view with the injected popup config and completion callback. MainView and
 * LoadAdditively tell the base which scene to load and how.
 */
using System;
using Alsanor.HiddenGame.Setup;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Views.PlayerItemPopup;
using Alsanor.HiddenGame.Controller.GameFlow;


namespace Alsanor.HiddenGame.Controller.PlayerItemPopup
{
    public class ShowPlayerItemPopupCommand : LoadAndRetainUntilContextStartedCommand
    {
        [Inject]
        public PlayerItemPopupConfig PlayerItemPopupConfig { get; set; }

        [Inject]
        public Action CallbackAction { get; set; }
        
        [Inject]
        public SetupPlayerItemPopupViewSignal SetupPlayerItemPopupViewSignal { get; set; }

        protected override MainView MainView 
		{
			get { return MainView.PlayerItemPopupScene; }
		}

		protected override bool LoadAdditively 
		{
			get { return true; }
		}

        protected override void HandleContextAction(HiddenBaseContext context)
        {
            // The view is set up before the base handling runs and before Release, so the popup
            // has its config and callback when the command finishes.
            SetupPlayerItemPopupViewSignal.Dispatch(PlayerItemPopupConfig, CallbackAction);
            base.HandleContextAction(context);
            Release();
        }
    }
}
