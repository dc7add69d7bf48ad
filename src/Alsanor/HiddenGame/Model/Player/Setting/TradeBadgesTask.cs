/*
 * A bonus task on an Icon that names an item and an amount to trade. It has a fixed name key and
 * CompleteId equals Id, and its category setter ignores writes.
 */
using Alsanor.HiddenGame.Model.Player.Progress;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public class TradeBadgesTask : BaseTask<TradeBadgesTaskProgress, Icon>
    {
        public TradeBadgesTask()
            : base()
        {
        }

        public PlayerItem TradeItem { get; set; }

        public int TradeAmount { get; set; }

        public override string ButtonKey
        {
            get
            {
                // Example: gives "bonusmission.journal.trademission.Button_now".
                return string.Format("{0}.Button_now", NameKey);
            }
        }

        public override string CompleteId
        {
            get
            {
                return string.Format("{0}", Id);
            }
        }

        public override string NameKey
        {
            get
            {
                return "bonusmission.journal.trademission";
            }
        }

        public override TaskCategory TaskCategory
        {
            get
            {
                return TaskCategory.Bonus;
            }
            set
            {
            }
        }
    }
}
