/*
 * A timer task specialized to Clue items that adds nothing beyond its type arguments.
 */
namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public class TimerClueTask : BaseTimerTask<TimerClueTask, Clue>
    {
        public TimerClueTask()
            : base()
        {
        }
    }
}
