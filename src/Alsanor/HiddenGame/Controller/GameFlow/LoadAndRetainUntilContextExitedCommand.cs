/*
 * Makes the base load command stay retained until the loaded view's context reports that it has
 * exited.
 */
namespace Alsanor.HiddenGame.Controller.GameFlow
{

    public abstract class LoadAndRetainUntilContextExitedCommand : BaseLoadAndRetainUntilContextActionCommand
    {
        [Inject]
        public ContextExitedSignal ContextExitedSignal { get; set; }
        protected override ContextActionSignal ContextActionSignal { get { return this.ContextExitedSignal; } }
    }
}
