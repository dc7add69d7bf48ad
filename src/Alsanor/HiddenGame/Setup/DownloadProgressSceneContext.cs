/*
 * Sets up the StrangeIoC context for the download progress scene. It reports
 * MainView.DownloadProgress and fades in on start and out on exit. Its only binding mediates
 * DownloadProgressView with DownloadProgressMediator; commands, models, services and signals add
 * nothing.
 */
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Setup;
using Alsanor.HiddenGame.Views;

using Alsanor.HiddenGame.Views.DownloadProgress;

using strange.extensions.context.api;
using strange.extensions.context.impl;

using UnityEngine;

namespace Alsanor.HiddenGame.Setup
{
    public class DownloadProgressSceneContext : HiddenBaseContext
    {
        public DownloadProgressSceneContext ()
        {
        }

        /// <summary>
        /// Passes the view and the auto-start flag on to the base context.
        /// </summary>
        public DownloadProgressSceneContext (MonoBehaviour view, bool autoStartup)
            : base (view, autoStartup)
        {
        }

        public override MainView MainView {
            get {
                return MainView.DownloadProgress;
            }
        }

        public override bool FadeInOnStart {
            get { return true; }
        }

        public override bool FadeOutOnExit {
            get { return true; }
        }

        protected override void BootstrapCommands ()
        {
        }

        protected override void BootstrapModels ()
        {
        }

        protected override void BootstrapViews ()
        {
            mediationBinder.Bind<DownloadProgressView> ().To<DownloadProgressMediator> ();
        }


        protected override void BootstrapServices ()
        {
        }

        protected override void BootstrapSignals ()
        {
        }
    }
}
