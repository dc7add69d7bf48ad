/*
 * Runs the post-story task logic for an injected episode instead of the current one, reading the
 * player's stored progress for it and falling back to the episode's own Progress.
 */
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;

namespace Alsanor.HiddenGame.Controller.BonusMissions
{
    public class AddPostStoryTasksWithInjectedEpisodeCommand : AddPostStoryTasksCommand
    {
        [Inject]
        public Episode InjectedEpisode { get; set; }

        protected override Episode Episode
        {
            get { return InjectedEpisode; }
        }

        protected override EpisodeProgress Progress
        {
            get
            {
                return Player.EpisodeProgresses.GetValueOrDefault(Episode.Id) ?? Episode.Progress;
            }
        }
    }
}
