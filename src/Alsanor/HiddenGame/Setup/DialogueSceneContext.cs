/*
 * Sets up the StrangeIoC context for the dialogue scene. The start signal runs
 * InitDialogueCommand, each AddDialogueChoiceSignal runs AddDialogueChoiceCommand, and
 * DialogueSceneView is mediated by DialogueSceneMediator. The scene fades in on start and out on
 * exit.
 */
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Controller.Dialogues;
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Setup;
using Alsanor.HiddenGame.Views;
using Alsanor.HiddenGame.Views.Dialogues;

using strange.extensions.context.api;
using strange.extensions.context.impl;

using UnityEngine;

namespace Alsanor.HiddenGame.Setup
{
    public class DialogueSceneContext : HiddenBaseContext
    {
        public DialogueSceneContext ()
        {
        }

        public DialogueSceneContext (MonoBehaviour view, bool autoStartup)
            : base (view, autoStartup)
        {
        }

        public override MainView MainView {
            get {
                return MainView.DialogueScene;
            }
        }

        public override bool FadeInOnStart {
            get { return true; }
        }

        public override bool FadeOutOnExit
        {
            get { return true; }
        }

        protected override void BootstrapCommands ()
        {
            commandBinder.Bind<StartSignal>().To<InitDialogueCommand>();
            
            commandBinder.Bind<AddDialogueChoiceSignal>().To<AddDialogueChoiceCommand>();
        }

        protected override void BootstrapModels ()
        {
        }

        protected override void BootstrapViews ()
        {
            mediationBinder.Bind<DialogueSceneView> ().To<DialogueSceneMediator> ();
        }

        protected override void BootstrapServices ()
        {
        }

        protected override void BootstrapSignals ()
        {
            // Bound as a singleton, so every class that injects SetupDialogueViewSignal receives
            // the same instance.
            injectionBinder.Bind<SetupDialogueViewSignal>().ToSingleton();
        }
    }
}
