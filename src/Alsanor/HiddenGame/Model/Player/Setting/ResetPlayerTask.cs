/*
 * A journal-navigation task tied to an Icon. Its CompleteId equals its Id, and its category never
 * changes, because the setter ignores assignments.
 */
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Player.Progress;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public class ResetPlayerTask : BaseTask<TaskProgress<ResetPlayerTask>, Icon>
    {
        public ResetPlayerTask()
            : base()
        {
        }

        public override string CompleteId
        {
            get
            {
                return string.Format("{0}", Id);
            }
        }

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
