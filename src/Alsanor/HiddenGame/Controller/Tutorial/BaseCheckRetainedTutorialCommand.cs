/*
 * Tutorial-check base whose only change from BaseCheckTutorialCommand is that ContinueSequence
 * always returns true.
 */
namespace Alsanor.HiddenGame.Controller.Tutorial
{
    public abstract class BaseCheckRetainedTutorialCommand<T> : BaseCheckTutorialCommand<T>
        where T : TryDoTutorialStepSignal
    {

        protected override bool ContinueSequence
        {
            get { return true; }
        }
    }
}
