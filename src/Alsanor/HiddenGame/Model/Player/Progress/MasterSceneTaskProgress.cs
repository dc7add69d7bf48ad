/*
 * Adds one condition to the base task progress: the task can be completed only when every Scene
 * found in its episode reports its progress as completed.
 */
namespace Alsanor.HiddenGame.Model.Player.Progress
{
    using System.Linq;
    using LitJson;
    using Setting;

    /// <summary>
    /// Completable once every scene of the episode is mastered.
    /// </summary>
    public class MasterSceneTaskProgress : TaskProgress<MasterSceneTask>
    {
        public MasterSceneTaskProgress() {}

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public override bool CanBeCompleted
        {
            get
            {
                // This is false when the task or its episode is missing; an episode with no scenes
                // passes the All check.
                return base.CanBeCompleted && Task != null && Task.Episode != null &&
                       Task.Episode.FindAllItems<Scene>().All(scene => scene.Progress.Completed);
            }
        }
    }
}
