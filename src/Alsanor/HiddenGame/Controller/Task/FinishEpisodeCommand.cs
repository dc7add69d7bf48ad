/*
 * Command that marks the current episode finished at the time service's current time and saves the
 * episode progress. It then reports the completion to tracking with the CompleteId of each scene
 * found in the episode.
 */
using System.Linq;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Service;

using strange.extensions.command.impl;
using Alsanor.Services.ErrorAnalytics;

namespace Alsanor.HiddenGame.Controller.Task
{
	public class FinishEpisodeCommand : Command
	{
		public FinishEpisodeCommand()
		{
		}

		[Inject]
		public Player Player {
			get;
			set;
		}

		[Inject]
		public ITrackingService TrackingService {
			get;
			set;
		}
		
		[Inject]
		public SaveEpisodeProgressSignal SaveEpisodeProgressSignal {
			get;
			set;
		}

		[Inject]
		public ITimeService TimeService { get; set; }

		public override void Execute()
		{
			Player.CurrentEpisode.Progress.Finish(TimeService.CurrentTime);
			SaveEpisodeProgressSignal.Dispatch(Player.CurrentEpisode.Progress);

			// Select is lazy, so the scene ids are only produced when the tracking service
			// enumerates them.
			TrackingService.TrackEpisodeComplete(Player.CurrentEpisode.FindAllItems<Scene>().Select(s => s.CompleteId));
		}
	}
}
