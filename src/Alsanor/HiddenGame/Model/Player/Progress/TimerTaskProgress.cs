namespace Alsanor.HiddenGame.Model.Player.Progress
{
    using System;
    using LitJson;
    using Service;
    using Setting;

    /// <summary>
    /// A timer task can be completed once its period has passed since it was started. Only the
    /// start date is kept (EpisodeProgress.StartedTimerTasks); buying a skip moves it back.
    /// </summary>
    public class TimerTaskProgress<T> : TaskProgress<T>, ITimerTaskProgress where T : ITimedTask
    {
        private ITimeService _timeService;

        public TimerTaskProgress() {}

        /// <summary>
        /// DateTime.MinValue while the timer has not been started.
        /// </summary>
        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public DateTime StartDate { get; set; }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public DateTime CompleteDate
        {
            get { return StartDate.AddMinutes(Period); }
        }

        /// <summary>
        /// The whole period before the start, zero once the time has passed.
        /// </summary>
        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public TimeSpan TimeSpanTillCompletion
        {
            get
            {
                if (!Started)
                {
                    return TimeSpan.FromMinutes(Period);
                }

                TimeSpan left = CompleteDate - Now;
                return left > TimeSpan.Zero ? left : TimeSpan.Zero;
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public bool Started
        {
            get { return StartDate != DateTime.MinValue; }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public bool SkippedByBuyingInSession { get; private set; }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public override bool CanBeCompleted
        {
            get { return base.CanBeCompleted && Started && CompleteDate <= Now; }
        }

        public override void Start()
        {
            if (!Started)
            {
                StartDate = Now;
            }
        }

        /// <summary>
        /// The remaining time is bought: the timer counts as started one period ago.
        /// </summary>
        public void CompleteTimeNow()
        {
            StartDate = Now.AddMinutes(-Period);
            SkippedByBuyingInSession = true;
        }

        public void LinkTimeService(ITimeService timeService)
        {
            _timeService = timeService;
        }

        public override void Reset()
        {
            base.Reset();
            StartDate = DateTime.MinValue;
            SkippedByBuyingInSession = false;
        }

        private double Period
        {
            get { return Task != null ? Task.TimerPeriodInMinutes : 0; }
        }

        /// <summary>
        /// The server-corrected time once the time service is linked, the device's UTC time before.
        /// </summary>
        private DateTime Now
        {
            get { return _timeService != null ? _timeService.CurrentTime : DateTime.UtcNow; }
        }
    }
}
