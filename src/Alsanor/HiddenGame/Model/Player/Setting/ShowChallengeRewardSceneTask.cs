/*
 * Scene task with plain TaskProgress. Its completion id equals its Id and it is never a story
 * task. Only CompleteId is marked to skip JSON.
 */
using LitJson;
using Alsanor.HiddenGame.Model.Player.Progress;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
	public class ShowChallengeRewardSceneTask : BaseTask<TaskProgress<ShowChallengeRewardSceneTask>, Scene>
	{

		[JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
		public override string CompleteId { get { return string.Format("{0}", Id); } }

		public override bool IsStoryTask {
			get {
				return false;
			}
		}
	}
}
