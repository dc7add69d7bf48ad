/*
 * Starts a hidden object scene when the player has enough energy for it. Subclasses choose the
 * scene. On success it sends a task_start funnel event when a task is active, plays the
 * investigate jingle unless ShouldPlayJingle is overridden to false, and makes the scene current.
 * Without enough energy it shows the out-of-energy prompt and fails the command.
 */
namespace Alsanor.HiddenGame.Controller.GameFlow
{
    using Alsanor.HiddenGame.Constants;
    using Alsanor.HiddenGame.Model.Player.Progress;
    using Alsanor.HiddenGame.Model.Player.Setting;
    using strange.extensions.command.impl;

    public abstract class BaseTryPlayHOSceneCommand : Command
    {
        [Inject]
        public ShowOutOfItemSignal ShowOutOfItemSignal { get; set; }

        [Inject]
        public Player Player { get; set; }

        [Inject]
        public PlayJingleSignal PlayJingleSignal { get; set; }

        [Inject]
        public TrackFunnelSignal TrackFunnelSignal { get; set; }

        protected virtual bool ShouldPlayJingle { get { return true; } }

        protected abstract Scene SceneToPlay { get; }

        protected virtual bool CanPlayGame
        {
            get
            {
                // Energy equal to the cost is enough: 5 energy against a cost of 5 can play, 4
                // cannot.
                return this.Player.Energy >= this.SceneToPlay.EnergyCost;
            }
        }

        public override void Execute()
        {
            if (this.CanPlayGame)
            {
                if (this.Player.CurrentTask != null)
                {
                    this.TrackFunnelSignal.Dispatch(FunnelType.task_start.ToString(), true);
                }

                if (this.ShouldPlayJingle)
                {
                    this.PlayJingleSignal.Dispatch("jingle_investigate");
                }

                // The scene becomes current only after the checks and signals above.
                this.Player.CurrentScene = this.SceneToPlay;
            }
            else
            {
                this.ShowOutOfItemSignal.Dispatch(PlayerItem.Energy);
                this.Fail();
            }
        }
    }
}
