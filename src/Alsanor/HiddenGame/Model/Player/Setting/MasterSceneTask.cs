/*
 * Scene task whose progress is MasterSceneTaskProgress. Its completion id equals its Id, it is
 * never a story task, and both values are skipped when JSON is written or read.
 */
using LitJson;
using Alsanor.HiddenGame.Model.Player.Progress;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
	public class MasterSceneTask : BaseTask<MasterSceneTaskProgress, Scene>
	{

		[JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
		public override string CompleteId { get { return string.Format("{0}", Id); } }

		[JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
		public override bool IsStoryTask { get { return false; } }
	}
}
