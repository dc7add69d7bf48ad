/*
 * Tracks one task's completion at runtime and mirrors it into the owning episode progress's
 * completed-task lists, which are what gets saved. Complete checks CanBeCompleted unless forced,
 * stamps a completion time and adds the task id; Reset clears the flag and removes the id.
 * Subclasses override CanBeCompleted, Start and Reset to apply their own rules.
 */
namespace Alsanor.HiddenGame.Model.Player.Progress
{
    using LitJson;
    using Setting;
    using System;
    using System.Linq;

    public class TaskProgress<T> : IdBased, ITaskProgress where T : ITask
    {
        public TaskProgress() {}

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        ITask ITaskProgress.Task
        {
            get { return Task; }
            // Throws InvalidCastException when given a task that is not a T.
            set { Task = (T) value; }
        }

        public string Id {get; set;}
        private T _task;
        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public T Task
        {
            get
            {
                return _task;
            }
            set
            {
                _task = value;
                // Copies the task id, so a null task cannot be assigned.
                Id = Task.Id;
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public virtual bool Completed { get; protected set; }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public DateTime CompletionTimestamp { get; private set; }

        // properties
        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public virtual bool CanBeCompleted
        {
            get { return !Completed; }
        }

        // public methods
        public virtual void Start()
        {
        }

        public virtual void Complete(bool forceComplete = false)
        {
            if (!Completed && (CanBeCompleted || forceComplete))
            {
                // Taken while this task is still not completed, comparing against the episode's
                // last completed task.
                DateTime timestamp = CalculateCompletionTimestamp();

                Completed = true;

                if (Completed)
                {
                    CompletionTimestamp = timestamp;
                    SetCompleteStatus(true);
                }
            }
        }

        public virtual void Reset()
        {
            Completed = false;
            SetCompleteStatus(false);
        }

        // private members
        private void SetCompleteStatus(bool complete)
        {
            // Unlinked tasks keep only their own flag.
            if (Task == null || Task.Episode == null)
            {
                return;
            }

            // Story tasks go to CompletedTasks and all others to CompletedBonusTasks; when those
            // getters return a fresh list, for a finished episode or finished bonus tasks, the
            // change is not kept.
            var completedTasks = Task.TaskCategory == TaskCategory.Story ?
                                        Task.Episode.Progress.CompletedTasks :
                                        Task.Episode.Progress.CompletedBonusTasks;

            if (Completed)
            {
                completedTasks.AddIfNotAlreadyPresent(Task.Id);
            }
            else
            {
                completedTasks.Remove(Task.Id);
            }
        }

        private DateTime CalculateCompletionTimestamp()
        {
            var now = DateTime.UtcNow;
            var latestCompletionTimestamp = DateTime.MinValue;

            if (Task != null)
            {
                if (Task.Episode != null)
                {
                    var lastCompletedTask = Task.Episode.CompletedTasks.LastOrDefault();
                    if (lastCompletedTask != null)
                    {
                        latestCompletionTimestamp = lastCompletedTask.Progress.CompletionTimestamp;
                    }
                }
            }

            // Keeps stamps from going backwards: if the last completion is at 12:00:05 and the
            // clock reads 12:00:03, this returns 12:00:06; otherwise it returns the current UTC
            // time.
            if (latestCompletionTimestamp > now)
            {
                return latestCompletionTimestamp.AddSeconds(1);
            }

            return now;
        }
    }
}
