/*
 * Runs the post-story check against an injected episode instead of the current one, reading its
 * finished state from the player's global progress. An episode with no entry there counts as
 * unfinished, so it gets no task.
 */
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Player.Progress;

namespace Alsanor.HiddenGame.Controller.Challenges
{
	public class AddPostStoryTasksWithInjectedEpisodeCommand : AddPostStoryTasksCommand
	{
		[Inject]
		public Episode InjectedEpisode { get; set; }
		protected override Episode Episode { get { return InjectedEpisode; } }
		protected override bool IsFinished { get { return Player.GlobalProgress.ContainsKey(Episode.Id) && Player.GlobalProgress[Episode.Id].IsFinished; } }
	}
}
