namespace Alsanor.HiddenGame.Model.Player.Progress
{
    using LitJson;
    using Setting;

    /// <summary>
    /// Counts as completed as soon as the awaited timer task has been started, so the tasks
    /// behind it open without the player doing anything.
    /// </summary>
    public class WaitForTimerStartTaskProgress : TaskProgress<WaitForTimerStartTask>
    {
        public WaitForTimerStartTaskProgress() {}

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public override bool Completed
        {
            get { return base.Completed || TimerStarted; }
            protected set { base.Completed = value; }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public override bool CanBeCompleted
        {
            get { return !base.Completed && TimerStarted; }
        }

        private bool TimerStarted
        {
            get
            {
                return Task != null && Task.TimerTask != null &&
                       (Task.TimerTask.Progress.Started || Task.TimerTask.Progress.Completed);
            }
        }
    }
}
