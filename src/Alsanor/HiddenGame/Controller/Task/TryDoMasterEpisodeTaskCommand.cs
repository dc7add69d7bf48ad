/*
 * Chooses the scene for a master-episode task and leaves playing it to the base command. The
 * choice is made once and stored on the task: the first incomplete scene, or the first playable
 * scene when none is incomplete.
 */
using Alsanor.HiddenGame.Controller.Task;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Controller.GameFlow;
using System.Linq;

namespace Alsanor.HiddenGame.Controller.Task
{
	public class TryDoMasterEpisodeTaskCommand : BaseTryPlayHOSceneCommand
	{
		[Inject]
		public ITask Task { get; set; }

		private MasterSceneTask MasterSceneTask {
			get {
				return (MasterSceneTask)Task;
			}
		}

		protected override Scene SceneToPlay {
			get {
				if (MasterSceneTask.Item == null) {
					var firstUnfinishedScene = Task.Episode.FindIncompleteScenes().FirstOrDefault();
					MasterSceneTask.Item = firstUnfinishedScene ?? Task.Episode.FindAllPlayableScenes().First();
				}
				return MasterSceneTask.Item;
			}
		}
	}
}
