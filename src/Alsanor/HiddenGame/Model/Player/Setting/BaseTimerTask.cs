/*
 * Extends the base task with a countdown. Progress is a TimerTaskProgress, the timer length
 * defaults to 2 minutes, and OverwriteSkipTimerCost stores a configurable skip price. Because the
 * class implements ITimedTask, the base TypeIconName gives it the timer icon unless its item
 * derives from Puzzle or Character.
 */
using System;

using Alsanor.HiddenGame.Model.Player.Progress;
using UnityEngine;
using LitJson;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public abstract class BaseTimerTask<T, K> : BaseTask<TimerTaskProgress<T>, K>, IdBased, EpisodeObject, ITask, ITimedTask
        where T : ITimedTask
        where K : IItem
    {
        private const string FORMAT_WITH_DAY = "{0}:{1:00}:{2:00}:{3:00}";
        private const string FORMAT_WITHOUT_DAY = "{0:00}:{1:00}:{2:00}";
        private const string COMPLETE_SUFFIX = ".Complete";
        private const string INCOMPLETE_SUFFIX = ".Incomplete";

        private int _overwriteSkipTimerCost;
        
        private float _timerPeriodInMinutes = 2;

        protected BaseTimerTask() {}

        /// <summary>
        /// The ITimedTask view casts to TimerTaskProgress&lt;T&gt;, so any other progress type
        /// throws.
        /// </summary>
        ITimerTaskProgress ITimedTask.Progress
        {
            get { return Progress; }
            set { Progress = (TimerTaskProgress<T>)value; }
        }

        public float TimerPeriodInMinutes
        {
            get { return _timerPeriodInMinutes; }
            set { _timerPeriodInMinutes = value; }
        }

        public int OverwriteSkipTimerCost
        {
            get { return _overwriteSkipTimerCost; }
            set { _overwriteSkipTimerCost = value; }
        }
        
        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public override string ButtonKey
        {
            get
            {
                var key = base.ButtonKey;
                // The plain key is used before the timer starts. Once started, it gets ".Complete"
                // or ".Incomplete" appended, for example "SomeTask.Button.Complete".
                if (Progress.Started)
                    key += (Progress.CanBeCompleted) ? COMPLETE_SUFFIX : INCOMPLETE_SUFFIX;
                
                return key;
            }
        }

        public override bool ShowHintInJournal
        {
            // Also hides the journal hint while the timer runs and cannot be completed yet.
            get { return base.ShowHintInJournal && (!Progress.Started || Progress.CanBeCompleted); }
        }
    }
}
