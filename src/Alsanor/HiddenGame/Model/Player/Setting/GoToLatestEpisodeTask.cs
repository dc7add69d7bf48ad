/*
 * A journal-navigation task tied to an Icon. Its category is fixed, and the setter discards
 * anything written to it.
 */
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Player.Progress;
using LitJson;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public class GoToLatestEpisodeTask : BaseTask<TaskProgress<GoToLatestEpisodeTask>, Icon>
    {

        public GoToLatestEpisodeTask()
            : base()
        {
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public override string CompleteId
        {
            get
            {
                // Formatting with "{0}" yields Id itself, so CompleteId adds nothing to it; a null
                // Id becomes an empty string.
                return string.Format("{0}", Id);
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public override TaskCategory TaskCategory
        {
            get
            {
                return TaskCategory.JournalNavigation;
            }
            set
            {
            }
        }
    }
}
