/*
 * Sets up the StrangeIoC context for the daily rewards popup scene. The popup stays on top and
 * does not fade on start or on exit. The start signal sets up the current reward, while a claim
 * runs the claim command and then the next-reward setup. The two setup signals are bound as
 * singletons, so every injection receives the same instance.
 */
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Controller.DailyRewards;
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Setup;
using Alsanor.HiddenGame.Views;
using Alsanor.HiddenGame.Views.DailyRewardsPopup;

using strange.extensions.context.api;
using strange.extensions.context.impl;

using UnityEngine;

namespace Alsanor.HiddenGame.Setup
{
    public class DailyRewardsPopupSceneContext : HiddenBaseContext
    {
        public DailyRewardsPopupSceneContext ()
        {
        }

        public DailyRewardsPopupSceneContext (MonoBehaviour view, bool autoStartup)
            : base (view, autoStartup)
        {
        }

        public override MainView MainView {
            get {
                return MainView.DailyRewardsPopupScene;
            }
        }

        public override bool FadeInOnStart {
            get { return false; }
        }

        public override bool FadeOutOnExit
        {
            get { return false; }
        }

        public override bool StayOnTop {
            get {
                return true;
            }
        }

        protected override void BootstrapCommands ()
        {
            commandBinder.Bind<StartSignal>().To<SetupDailyRewardCommand>();

            // InSequence runs SetupNextDailyRewardCommand after ClaimDailyRewardCommand rather
            // than alongside it.
            commandBinder.Bind<ClaimDailyRewardSignal>().To<ClaimDailyRewardCommand>().To<SetupNextDailyRewardCommand>().InSequence();
        }

        protected override void BootstrapModels ()
        {
        }

        protected override void BootstrapViews ()
        {
            // Each DailyRewardsPopupView gets a DailyRewardsPopupMediator created for it.
            mediationBinder.Bind<DailyRewardsPopupView> ().To<DailyRewardsPopupMediator> ();
        }


        protected override void BootstrapServices ()
        {
        }

        protected override void BootstrapSignals ()
        {
            injectionBinder.Bind<SetupDailyRewardSignal>().ToSingleton();
            injectionBinder.Bind<SetupDailyRewardForNextDaySignal>().ToSingleton();
        }
    }
}
