/*
 * Makes the base load command stay retained until the loaded view's context reports that it has
 * started.
 */
namespace Alsanor.HiddenGame.Controller.GameFlow
{

    public abstract class LoadAndRetainUntilContextStartedCommand : BaseLoadAndRetainUntilContextActionCommand
    {
        [Inject]
        public ContextStartedSignal ContextStartedSignal { get; set; }
        protected override ContextActionSignal ContextActionSignal { get { return this.ContextStartedSignal; } }
    }
}
