/*
 * Base class for commands that show a cutscene in the Cutscene main view, which the base command
 * loads additively. Subclasses decide which cutscene through CutsceneToShow. Execute only proceeds
 * when that cutscene is non-null and available on the device for the current episode. In that case
 * it mutes game audio immediately, sets the player's current cutscene, deactivates the other
 * active context objects except the root context, and starts the load. Release reactivates those
 * objects before the base release, and a context action fades the audio back in.
 */
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Model.UI;
using System.Collections.Generic;
using System.Linq;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.General;
using Alsanor.HiddenGame.Setup;
using Alsanor.HiddenGame.Service.CDNService;

namespace Alsanor.HiddenGame.Controller.Cutscenes
{
    public abstract class ShowCutsceneCommand : LoadAndRetainUntilContextExitedCommand
    {
        [Inject]
        public Player Player {
            get;
            set;
        }

        [Inject]
        public FadeGameAudioImmediateSignal ToggleGameAudioSignal {
            get;
            set;
        }

        [Inject]
        public FadeGameAudioSignal ToggleGameAudioWithFadeSignal {
            get;
            set;
        }

        [Inject]
        public AAContentManager AAContentManager {
            get;
            set;
        }

        protected override MainView MainView
        {
            get
            {
                return MainView.Cutscene;
            }
        }

        protected override bool LoadAdditively {
            get {
                return true;
            }
        }

        /// <summary>
        /// A null cutscene gives false without logging. A cutscene that is missing on the device
        /// logs a warning and also gives false. The abstract getter is evaluated on each access.
        /// </summary>
        protected bool CutsceneExists {
            get {
                if (CutsceneToShow != null) {
                    if (AAContentManager.IsCutsceneAvailable (Player.CurrentEpisodeId, CutsceneToShow.Id)) {
                        return true;
                    } else {
                        Alsanor.Services.ErrorAnalytics.Log.Warning (title: "Cutscene could not be found", 
                            message: string.Format("Cutscene {0} for episode {1} could not be found on device.", CutsceneToShow.Id, Player.CurrentEpisodeId));
                    }
                }
                return false;
            }
        }

        //--------------------------------------------------

        [Inject]
        public UIFlowModel UIFlowModel {
            get;
            set;
        }

        public override void Execute()
        {
            // When this is false, base.Execute is not called, so nothing is loaded or muted.
            if (CutsceneExists) {
                ToggleGameAudioSignal.Dispatch (false);
                Player.CurrentCutscene = CutsceneToShow;
                DisableOtherContexts ();
                base.Execute ();
            }
        }

        public override void Release ()
        {
            // The hidden contexts come back before the base release runs.
            EnableOtherContexts (); 
            base.Release ();
        }

        private IEnumerable<UnityEngine.GameObject> disabledContexts;
        private void DisableOtherContexts ()
        {
            // ToList takes a snapshot. A deferred query would be re-run in EnableOtherContexts,
            // and by then the objects would be inactive, so nothing would be re-enabled. Unity's
            // object truth test filters out missing or destroyed view objects.
            disabledContexts = UIFlowModel.MainViewStack.Where (vo => !(vo.Context is HiddenRootContext) && vo.ContextViewGO 
                && vo.ContextViewGO.activeSelf).Select (vo => vo.ContextViewGO).ToList ();
            foreach (var context in disabledContexts) {
                context.SetActive (false);
            }
        }
            
        private void EnableOtherContexts ()
        {
            foreach (var context in disabledContexts) {
                // Skips objects destroyed while the cutscene was shown.
                if (context) {
                    context.SetActive (true);
                }
            }
        }

        protected override void HandleContextAction (HiddenBaseContext context)
        {
            // Game audio fades back in before the base class handles the context action.
            ToggleGameAudioWithFadeSignal.Dispatch (true);
            base.HandleContextAction (context);
        }

        protected abstract Cutscene CutsceneToShow {
            get;
        }
    }
}
