/*
 * Holds one episode's saved progress and, once it is linked to a runtime episode, rebuilds its
 * derived numbers from that episode. SetEpisodeAndRelinkSubProgresses pushes saved state into the
 * episode: timer start dates, forced completion of story tasks, and scene progress entries matched
 * by id. While doing so it recomputes PlayableScenes, TotalBadges and BadgesSpent. After linking,
 * the SceneProgress and StartedTimerTasks getters read back from the episode on every access and
 * overwrite their backing fields, so a save picks up live state. Badge totals are derived from the
 * mastery of each scene.
 */
namespace Alsanor.HiddenGame.Model.Player.Progress
{
    using LitJson;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    // This class only contains informations from serialization. Not serialized information are null!
    // So never use this class for calculations. All runtime information can be accessed by Episode and the Scenes.
    public class EpisodeProgress
    {
        // serialized
        public List<string> ChoicesMade = new List<string>();

        /// <summary>
        /// Recomputed on relink as the count of discovered scenes; TotalBadges is likewise
        /// recomputed as the sum of every scene's MaxPossibleMastery.
        /// </summary>
        public int PlayableScenes;
        public int BadgesSpent;
        public int BadgesTraded;
        public int TotalBadges;
        /// <summary>
        /// DateTime.MinValue, the default, means the episode is not finished; IsFinished tests
        /// exactly that.
        /// </summary>
        public DateTime DateFinished;
        public bool FinishedBonusTasks;

        private List<SceneProgress> _sceneProgress = new List<SceneProgress>();
        private List<string> _completedTasks = new List<string>();
        private List<string> _completedBonusTasks = new List<string>();

        // store with non default key comparer
        private Dictionary<string, DateTime> _startedTimerTasks = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
        // end
        public List<int> PuzzlePiecesFound = new List<int>();
        public bool HasSkippedTimerForNextEpisode;
        public bool HasPreorderedNextEpisode;
        // end serialization
        // non serialized
        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public string Id { get; set; }

        private Setting.Episode _episode;

        public bool IsSkipped { get; set; }


        /// <summary>
        /// Parameterless constructor for deserialization; Id stays unset until
        /// Player.EpisodeProgresses gives each entry its dictionary key, or a relink copies the
        /// episode id.
        /// </summary>
        public EpisodeProgress()
        {
        }

        public EpisodeProgress(string id)
        {
            Id = id;
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public int BadgesEarned
        {
            get
            {
                int result = 0;
                // Reads through the SceneProgress property, so with a linked episode this sums the
                // live scene mastery rather than the saved list.
                for (var i = 0; i < SceneProgress.Count; i++)
                {
                    result += SceneProgress[i].Mastery;
                }

                return result;
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public int BadgesToUse
        {
            get
            {
                // Clamped at zero: 10 earned, 4 spent and 3 traded gives 3, while 5 earned with
                // the same spending gives 0 rather than -2.
                return Mathf.Max(0, BadgesEarned - BadgesSpent - BadgesTraded);
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public bool IsFinished
        {
            get { return DateFinished != DateTime.MinValue; }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public bool MasteredAllScenes
        {
            get { return BadgesEarned >= TotalBadges; }
        }

        public List<SceneProgress> SceneProgress
        {
            get {
                // The assignment inside the conditional refreshes the backing list from the scenes
                // on each read, so a later save writes the current scene progress.
                return Episode != null ? _sceneProgress = Episode.FindAllItems<Setting.Scene>().Select(scene => scene.Progress).ToList() : _sceneProgress;
            }
            set
            {
                _sceneProgress = value;
            }
        }
        public List<string> CompletedTasks
        {
            // A finished episode reports a fresh empty list, so anything added through this getter
            // is discarded; relink completes every story task of a finished episode instead of
            // reading this list.
            get { return IsFinished ? new List<string>() : _completedTasks; }
            set { _completedTasks = value; }
        }
        public List<string> CompletedBonusTasks
        {
            // Same pattern for bonus tasks, keyed on FinishedBonusTasks instead of IsFinished.
            get { return FinishedBonusTasks ? new List<string>() : _completedBonusTasks; }
            set { _completedBonusTasks = value; }
        }
        public Dictionary<string, DateTime> StartedTimerTasks
        {
            get
            {
                // With a linked episode, rebuilt from open timer tasks whose progress has started,
                // mapping each task id to its start date.
                return Episode != null ? _startedTimerTasks = Episode.FindOpenTasks<Setting.TimerClueTask>().Where(t => t.Progress.Started).ToDictionary(t => t.Id, t => t.Progress.StartDate) : _startedTimerTasks;
            }
            set { _startedTimerTasks = value; }
        }
        // public methods
        public void Finish(DateTime finishedAt)
        {
            // Only the first call records a date; later calls keep the original one.
            if (!IsFinished)
            {
                DateFinished = finishedAt;
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public Setting.Episode Episode {
            get {
                return _episode;
            }
        }

        public void SetEpisodeAndRelinkSubProgresses(Setting.Episode episode)
        {
            _episode = episode;

            // only link the progress if its attached to the current episode
            if (_episode != null && _episode.Progress == this)
            {
                Id = _episode.Id;

                foreach (var timerClueTask in _episode.FindTasks<Setting.TimerClueTask>())
                {
                    DateTime startDate;
                    // Reads the backing field, not the StartedTimerTasks property, because the
                    // property would rebuild the dictionary from the very tasks being restored.
                    if (_startedTimerTasks.TryGetValue(timerClueTask.Id, out startDate))
                    {
                        timerClueTask.Progress.StartDate = startDate;
                    }
                }

                int tempBadgesSpent = 0;
                foreach (var task in _episode.Tasks)
                {
                    if (task.TaskCategory == Setting.TaskCategory.Story)
                    {
                        // Story tasks are force-completed, since Complete(true) skips the
                        // CanBeCompleted check, and their BadgesCost is summed; tasks of other
                        // categories are left untouched here.
                        if (IsFinished || _completedTasks.Contains(task.Id))
                        {
                            task.Progress.Complete(true);
                            tempBadgesSpent += task.BadgesCost;
                        }
                    }
                }

                int tempTotalBadges = 0;
                int tempPlayableScenes = 0;
                // Reads _sceneProgress directly, because the SceneProgress getter would return the
                // scenes' current progress instead of the saved entries.
                foreach (var scene in _episode.FindAllItems<Setting.Scene>())
                {
                    // A scene with no saved progress entry gets null here, and Scene.Progress then
                    // makes a new one when it is read.
                    scene.Progress = _sceneProgress.Find(progress => progress.Id == scene.Id);
                    tempTotalBadges += scene.MaxPossibleMastery;

                    if (scene.Progress.Discovered)
                    {
                        tempPlayableScenes++;
                    }
                }

                PlayableScenes = tempPlayableScenes;
                // Spent badges never exceed the cost of the completed story tasks: a saved 12 with
                // completed costs totalling 8 stores 8, while a saved 5 stays 5.
                BadgesSpent = Math.Min(tempBadgesSpent, BadgesSpent);
                TotalBadges = tempTotalBadges;
            }
        }
    }
}
