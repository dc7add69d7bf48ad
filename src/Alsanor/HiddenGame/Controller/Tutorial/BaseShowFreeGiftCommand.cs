/*
 * Base for commands that load the free-gift scene additively through the inherited load-and-retain
 * flow; subclasses supply only the gift Amount.
 */
using UnityEngine;
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Setup;

namespace Alsanor.HiddenGame.Controller.Tutorial
{
    public abstract class BaseShowFreeGiftCommand : LoadAndRetainUntilContextStartedCommand
    {
        protected override MainView MainView { get { return MainView.FreeGiftScene; } }

        protected override bool LoadAdditively { get { return true; } }

        [Inject]
        public SetFreeGiftSceneSignal SetFreeGiftSignal { get; set; }

        [Inject]
        public HiddenGame.Model.Player.Progress.Player Player { get; set; }

        protected abstract int Amount { get; }

        /// <summary>
        /// Sends the subclass's Amount before passing the context to the base handling.
        /// </summary>
        protected override void HandleContextAction(HiddenBaseContext context)
        {
            SetFreeGiftSignal.Dispatch(Amount);
            base.HandleContextAction(context);
        }
    }
}
