/*
 * Checks a badge-costing task before it starts by comparing the episode's unused badges with the
 * task's cost. With enough badges it records the task_start funnel step and plays the start
 * jingle; nothing here deducts badges. Otherwise it fails the command, clears the player's current
 * task and shows an out-of-badges popup. That popup's callback dispatches the signals that show
 * the available badges and the journal.
 */
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Views.PlayerItemPopup;
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Setup;
using System;
using Alsanor.HiddenGame.Constants;



namespace Alsanor.HiddenGame.Controller.Task
{
    public class TryDoBadgeCostingTaskCommand : strange.extensions.command.impl.Command
    {

        [Inject]
        public ITask Task { get; set; }

        [Inject]
        public ShowPlayerItemPopupSignal ShowPlayerItemPopupSignal { get; set; }

        [Inject]
        public Player Player { get; set; }

        [Inject]
        public PlayJingleSignal PlayJingleSignal { get; set; }

        [Inject]
        public ShowAvailableBadgesSignal ShowAvailableBadgesSignal { get; set; }

        [Inject]
        public ShowJournalSignal ShowJournalSignal { get; set; }

        [Inject]
        public TrackFunnelSignal TrackFunnelSignal { set; get; }

        public override void Execute()
        {
            // The check passes when unused badges are at least the cost, so a cost of zero always
            // passes.
            if (Task.Episode.Progress.BadgesToUse >= Task.BadgesCost)
            {
                TrackFunnelSignal.Dispatch(Constants.FunnelType.task_start.ToString(), true);
                // Cinematic tasks start without the task jingle.
                if(!(Task is CinematicTask))
                    PlayJingleSignal.Dispatch("jingle_start_task");
            }
            else
            {                
                Fail();
                Player.CurrentTask = null;
                // The popup amount is the shortfall; for example, a cost of 3 with 1 badge left
                // shows 2.
                PlayerItemPopupConfig config = PlayerItemPopupConfig.Get(PlayerItem.Badge, PopupMessageType.OutOf, Task.BadgesCost - Task.Episode.Progress.BadgesToUse);
                ShowPlayerItemPopupSignal.Dispatch(config, HighlightAvailableBadges);
            }
        }

        private void HighlightAvailableBadges()
        {
            ShowAvailableBadgesSignal.Dispatch();
            ShowJournalSignal.Dispatch(false);
        }
    }
}
