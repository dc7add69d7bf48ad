/*
 * Sets up the StrangeIoC context for the cutscene scene. Its only binding pairs CutsceneView with
 * CutsceneMediator, and the other bootstrap hooks add nothing. The context reports
 * MainView.Cutscene, fades in on start and does not fade out on exit.
 */
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Setup;
using Alsanor.HiddenGame.Views;

using strange.extensions.context.api;
using strange.extensions.context.impl;

using UnityEngine;

namespace Alsanor.HiddenGame.Setup
{
    public class CutsceneContext : HiddenBaseContext
    {
        public CutsceneContext ()
        {
        }

        /// <summary>
        /// Passes the view and the auto-start flag on to the base context.
        /// </summary>
        public CutsceneContext (MonoBehaviour view, bool autoStartup)
            : base (view, autoStartup)
        {
        }

        public override MainView MainView {
            get {
                return MainView.Cutscene;
            }
        }

        public override bool FadeInOnStart {
            get { return true; }
        }

        public override bool FadeOutOnExit
        {
            get { return false; }
        }

        protected override void BootstrapCommands ()
        {
        }

        protected override void BootstrapModels ()
        {
        }

        protected override void BootstrapViews ()
        {
            mediationBinder.Bind<CutsceneView> ().To<CutsceneMediator> ();
        }


        protected override void BootstrapServices ()
        {
        }

        protected override void BootstrapSignals ()
        {
        }
    }
}
