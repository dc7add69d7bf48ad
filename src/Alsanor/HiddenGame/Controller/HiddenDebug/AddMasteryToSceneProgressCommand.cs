/*
 * Debug command that adds MasteryToAdd points to a stored episode, one point at a time, each going
 * to the first incomplete scene. When the episode is not the current one, it loads the episode
 * through the loader service and attaches the stored progress before adding points. An unknown
 * episode id ends the command without any change.
 */
using Alsanor.HiddenGame.Model.Player.Progress;
using System.Linq;
using Alsanor.HiddenGame.Model.Player.Setting;
using System.Collections.Generic;
using Alsanor.HiddenGame.Model.Player;

namespace Alsanor.HiddenGame.Controller.HiddenDebug
{
    public class AddMasteryToSceneProgressCommand : strange.extensions.command.impl.Command
    {
        [Inject]
        public int MasteryToAdd { get; set; }

        [Inject]
        public string EpisodeId { get; set; }

        [Inject]
        public Model.Player.Progress.Player Player { get; set; }

        [Inject]
        public ILoaderService LoaderService { get; set; }

        EpisodeProgress EpisodeProgress
        {
            get
            {
                // GetValueOrDefault yields null for an id with no stored progress, which Execute
                // checks first.
                return Player.EpisodeProgresses.GetValueOrDefault(EpisodeId);
            }
        }

        public override void Execute() 
        {
			if (this.EpisodeProgress == null) {
				return;
			}

            if (this.EpisodeProgress.Id != Player.CurrentEpisodeId)
            {
                // When the episode is not current, the mastery is added in the loader's callback
                // after the episode loads, not during Execute.
                this.LoaderService.LoadEpisode(this.EpisodeProgress.Id, this.AddMasteryToSceneProgresses, false);
            }
            else
            {
                this.AddMasteryToSceneProgresses(Player.CurrentEpisode);
            }
        }

        private void AddMasteryToSceneProgresses(Model.Player.Setting.Episode episode)
        {
            // After loading another episode, its stored progress is attached to the loaded
            // episode so the mastery lands in saved progress.
            if (Player.CurrentEpisode != episode)
            {
                episode.SetProgressAndTriggerRelinkOfSubProgresses(this.EpisodeProgress);
            }

            // The incomplete scenes are looked up again for every point, so the target moves on
            // once a scene stops being incomplete. The loop stops early when none are left; for
            // example, with MasteryToAdd 3 and nothing incomplete after the first point, one point
            // is added.
            for (int i = 0; i < this.MasteryToAdd; i++)
            {
                Scene scene = episode.FindIncompleteScenes().FirstOrDefault();
                if (scene != null)
                {
                    scene.Progress.Mastery++;
                }
                else
                {
                    break;
                }
            }
        }
    }
}
