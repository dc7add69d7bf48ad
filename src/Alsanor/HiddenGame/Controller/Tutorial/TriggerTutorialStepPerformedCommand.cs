/*
 * Base for commands that signal a tutorial step as performed: subclasses name the step, and
 * Execute dispatches TutorialStepPerformedSignal only while that step is open.
 */
using Alsanor.HiddenGame.Model.Tutorial;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Controller.Tutorial
{
    public abstract class TriggerTutorialStepPerformedCommand : strange.extensions.command.impl.Command
    {
        protected abstract HiddenGame.Model.Tutorial.TutorialStep TutorialType { get;  }

        [Inject]
        public TutorialStepPerformedSignal TutorialStepPerformedSignal { get; set; }

        [Inject]
        public TutorialConfigManager TutorialConfigManager { get; set; }

        /// <summary>
        /// True while the step is still open.
        /// </summary>
        protected bool TutorialStepOpen
        {
            get{ return TutorialConfigManager.HasOpenStep(TutorialType);}
        }

        public override void Execute()
        {
            // The signal carries no step, so any check command currently retained on it completes
            // its own step, which need not be TutorialType.
            if(TutorialStepOpen)
                TutorialStepPerformedSignal.Dispatch();
        }
    }
}
