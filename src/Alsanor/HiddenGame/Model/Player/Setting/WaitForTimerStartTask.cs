/*
 * A task that points at a timed task in the same episode and can never be started directly,
 * because PossibleToStart is always false. Only the timer's id is persisted; the resolved
 * ITimedTask is excluded from JSON. Setting Episode assigns TimerTaskId to itself, which resolves
 * the id against the new episode's tasks.
 */
using System.Linq;
using LitJson;
using Alsanor.HiddenGame.Model.Player.Progress;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public class WaitForTimerStartTask : BaseTask<WaitForTimerStartTaskProgress, IItem>
    {
        string _timerTaskId;

        public WaitForTimerStartTask()
            : base()
        {
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public override Episode Episode
        {
            get
            {
                return base.Episode;
            }
            set
            {
                base.Episode = value;
                // The getter runs first, so a task resolved earlier has its own id looked up again
                // in the new episode.
                TimerTaskId = TimerTaskId;
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public ITimedTask TimerTask { get; set; }

        public string TimerTaskId
        {
            get
            {
                return TimerTask != null ? TimerTask.Id : _timerTaskId;
            }
            set
            {
                // With no Episode, only the id is stored and TimerTask keeps its current value.
                if (Episode != null)
                {
                    // First throws when no task id matches, ignoring case; a match that is not an
                    // ITimedTask becomes null.
                    TimerTask = string.IsNullOrEmpty(value)
                        ? null
                        : Episode.Tasks.Where(t => t.Id.EqualsIgnoreCase(value)).First() as ITimedTask;
                }
                _timerTaskId = value;
            }
        }

        public override bool PossibleToStart
        {
            get
            {
                return false;
            }
        }
    }
}
