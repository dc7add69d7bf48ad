/*
 * Adds a follow-up task to an episode once its story is finished. If the next episode was already
 * started, the task is a GoToLatestEpisodeTask; otherwise it is a ShowEpisodeGateTask; both get
 * the "alice" icon. Episode and IsFinished are virtual, so a subclass can aim the command at
 * another episode. CreateTask creates the task through the episode, sets its icon and then runs an
 * optional setup callback. The file-parts helpers fill a FindFilePartInSceneTask's target count
 * from ChallengeConfigManager, using the episode's index.
 */
using Alsanor.HiddenGame.Model.Player.Setting;
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service.Configuration;
using System.Linq;
using System;

namespace Alsanor.HiddenGame.Controller.Challenges
{
	public class AddPostStoryTasksCommand : Command
	{
		#region injection
		[Inject]
		public Alsanor.HiddenGame.Model.Player.Progress.Player Player { get; set; }
		[Inject]
		public IEpisodeManager EpisodeManager { get; set; }
		[Inject]
		public ChallengeConfigManager ChallengeConfigManager { get; set; }
		#endregion

		protected virtual Episode Episode { get { return Player.CurrentEpisode; } }
		protected virtual bool IsFinished { get { return Player.CurrentEpisode.Progress.IsFinished; } }

		public override void Execute()
		{
			// An unfinished episode gets no task at all.
			if (IsFinished) {
				if (EpisodeManager.NextEpisodeWasStarted(Episode.Id)) {
                    CreateTask<GoToLatestEpisodeTask>(typeof(GoToLatestEpisodeTask).Name, "alice");
				} else {
					CreateTask<ShowEpisodeGateTask>(typeof(ShowEpisodeGateTask).Name, "alice");
				}
			}
		}

		private void SetupFirstFilePartsTask(FindFilePartInSceneTask task)
		{
			task.FilePartsToFind = ChallengeConfigManager.GetFirstChallengeFileParts(EpisodeManager.GetEpisodeIndex(Episode.Id));
        }

		private void SetupSecondFilePartsTask(FindFilePartInSceneTask task)
		{
			task.FilePartsToFind = ChallengeConfigManager.GetSecondChallengeFileParts(EpisodeManager.GetEpisodeIndex(Episode.Id));
        }

		private ITask CreateTask<T>(string taskId, string spriteId, Action<T> additionalSetup = null) where T : ITask, new()
		{
			var result = Episode.CreateAndAddTask<T>(taskId);
			result.Icon = new Icon { Id = spriteId };
			if (additionalSetup != null) {
				additionalSetup(result);
			}
			return result;
		}

		private Scene GetScene()
		{
			return Episode.FindAllItems<Scene>().FirstOrDefault();
		}
	}
}
