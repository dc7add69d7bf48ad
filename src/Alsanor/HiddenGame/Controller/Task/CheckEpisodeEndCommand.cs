/*
 * Command that ends the current episode when no story tasks are open and it is not yet finished.
 * It dispatches FinishEpisodeSignal and then calls Fail, which in a Strange command sequence stops
 * the remaining commands. Otherwise it does nothing and the sequence continues.
 */
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service;

using strange.extensions.command.impl;
using Alsanor.HiddenGame.Controller;

namespace Alsanor.HiddenGame.Controller.Task
{
	public class CheckEpisodeEndCommand : Command
	{
		public CheckEpisodeEndCommand()
		{
		}

		[Inject]
		public Player Player {
			get;
			set;
		}

		[Inject]
		public FinishEpisodeSignal FinishEpisodeSignal {
			get;
			set;
		}

		[Inject]
		public ProcessTaskSignal ProcessTaskSignal {
			get;
			set;
		}

		[Inject]
		public ITrackingService TrackingService {
			get;
			set;
		}

		public override void Execute()
		{
			if (!Player.CurrentEpisode.HasOpenStoryTasks && !Player.CurrentEpisode.Progress.IsFinished) {
				FinishEpisodeSignal.Dispatch();
				Fail();
			}
		}
	}
}
