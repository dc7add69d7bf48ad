/*
 * A task bound to a LockPickPuzzle, with a badge cost that starts at the default constant and is
 * kept in a field so it can be set.
 */
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Player.Progress;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public class LockPickPuzzleTask : BaseTask<TaskProgress<LockPickPuzzleTask>, LockPickPuzzle>
    {
        int _badges = Constants.GameConstants.DEFAULT_BADGES_COST;
        public override int BadgesCost
        {
            get { return _badges; }
            set { _badges = value; }
        }
    }
}
