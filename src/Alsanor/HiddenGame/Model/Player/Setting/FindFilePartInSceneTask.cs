/*
 * Scene task whose progress is tracked in FindFilePartTaskProgress. Every member here is excluded
 * from JSON in both directions, so FilePartsToFind must be assigned in code. The button key and
 * completion id are derived from Id: an Id of "x" gives "x.Button" and "x".
 */
using LitJson;
using Alsanor.HiddenGame.Model.Player.Progress;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
	public class FindFilePartInSceneTask : BaseTask<FindFilePartTaskProgress, Scene>
	{
		[JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
		public int FilePartsToFind { get; set; }

		[JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
		public override string ButtonKey { get { return string.Format("{0}.Button", Id); } }

		[JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
		public override string CompleteId { get { return string.Format("{0}", Id); } }

		[JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
		public override bool IsStoryTask { get { return false; } }
	}
}
