/*
 * Starts the gather-your-thoughts task by loading its scene in place of the current one, but only
 * when the current episode has enough unused badges for the task's cost. On success it records the
 * funnel start and plays the start jingle before handing over to the base load. On a shortfall it
 * fails without showing any popup.
 */
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Views.PlayerItemPopup;
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Constants;



namespace Alsanor.HiddenGame.Controller.Task
{

    /// <summary>
    /// Relies on the base class for loading, with only the target view and non-additive loading
    /// chosen here.
    /// </summary>
    public class TryDoGatherYourThoughtsTaskCommand : LoadAndRetainUntilContextStartedCommand
    {

        [Inject]
        public ShowPlayerItemPopupSignal ShowPlayerItemPopupSignal { get; set; }

        [Inject]
        public ITask Task { get; set; }

        [Inject]
        public Player Player { get; set; }

        [Inject]
        public PlayJingleSignal PlayJingleSignal { set; get; }

        [Inject]
        public TrackFunnelSignal TrackFunnelSignal { set; get; }

        protected override MainView MainView
        {
            get { return MainView.GatherYourThoughtsScene; }
        }

        protected override bool LoadAdditively
        {
            get { return false; }
        }

        public override void Execute()
        {
            if (Player.CurrentEpisode.Progress.BadgesToUse >= Task.BadgesCost)
            {
                TrackFunnelSignal.Dispatch(Constants.FunnelType.task_start.ToString(), true);
                PlayJingleSignal.Dispatch("jingle_start_task");
                // The base load starts only on this branch, so a failed badge check loads nothing.
                base.Execute();
            }
            else
            {
                Fail();
            }
        }
    }
}
