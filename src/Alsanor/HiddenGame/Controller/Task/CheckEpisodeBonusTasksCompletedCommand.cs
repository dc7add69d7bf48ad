/*
 * Command that marks the current episode's bonus tasks as finished and saves its progress. It does
 * so once the episode itself is finished and no bonus tasks remain open.
 */
using Alsanor.HiddenGame.Model.Player.Progress;

using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Task
{
	public class CheckEpisodeBonusTasksCompletedCommand : Command
	{
		public CheckEpisodeBonusTasksCompletedCommand()
		{
		}

		[Inject]
		public Player Player {
			get;
			set;
		}

		[Inject]
		public SaveEpisodeProgressSignal SaveEpisodeProgressSignal {
			get;
			set;
		}

		public override void Execute()
		{
			// The FinishedBonusTasks check means later executions neither set the flag again nor
			// dispatch another save.
			if (Player.CurrentEpisode.Progress.IsFinished && 
				!Player.CurrentEpisode.Progress.FinishedBonusTasks &&
				!Player.CurrentEpisode.HasOpenBonusTasks) {

				Player.CurrentEpisode.Progress.FinishedBonusTasks = true;
				SaveEpisodeProgressSignal.Dispatch(Player.CurrentEpisode.Progress);
			}
		}
	}
}
