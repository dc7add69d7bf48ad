/*
 * Counts the file parts collected for a task. Completion is derived rather than stored: with
 * FilePartsToFind 3, the task is completed once FilePartsCollected reaches 3. Reset zeroes the
 * count.
 */
using LitJson;
using Alsanor.HiddenGame.Model.Player.Setting;

namespace Alsanor.HiddenGame.Model.Player.Progress
{
	public class FindFilePartTaskProgress : TaskProgress<FindFilePartInSceneTask>
	{
		public int FilePartsCollected;
		[JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
		public override bool Completed {
			get { return FilePartsCollected >= Task.FilePartsToFind; }
			protected set{ }
		}

		public override void Reset ()
		{
			base.Reset ();
			FilePartsCollected = 0;
		}
	}
}
