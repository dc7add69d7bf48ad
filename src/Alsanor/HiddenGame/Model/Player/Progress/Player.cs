/*
 * Stores the player's account-wide state: resources, reward counters, tutorial steps, the current
 * episode and a map of per-episode progress. Numeric resources are clamped by their setters, and
 * Reset restores the defaults, also when called from the constructor. The current episode is
 * tracked both as a saved id and as a linked runtime episode. The id setter appends each new id to
 * AllEpisodeIds, which gives the first-play order used by CurrentEpisodeIndex and LastEpisodeId.
 * Episode progress entries are created lazily by GetEpisodeProgress and take their Id from their
 * dictionary key.
 */
namespace Alsanor.HiddenGame.Model.Player.Progress
{
    using Constants;
    using General;
    using LitJson;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Tutorial;

    [Serializable]
    public class Player
    {
        // serialized
        private int _energy;
        private int _cash;
        private int _regularHintCharge;
        private int _superHintCharge;
        public int NextEnergyRechargeDate;
        public int MaxEnergyModDate;
        private int _maxEnergy;
        public int RoundsWithoutGettingEnergyReward;
        public int RoundsWithoutGettingHintReward;
        public int RoundsWithoutGettingCashReward;
        public int RoundsWithoutGettingPuzzlePieceReward;
        public bool Cheated;
        public bool Resetted;
        private string _currentEpisodeId;
        public int TutorialIndex;
        private Setting.Episode _currentEpisode;
        public int TotalScenesPlayed;
        public string BuildVersion;
        public List<int> SessionData;
        public int NumTotalSessions;
        public RateApp RateApp;
        public int DailyRewardLastClaimedDay;
        public DateTime DailyRewardsLastClaimDate;


        private Dictionary<string, EpisodeProgress> _episodeProgresses = new Dictionary<string, EpisodeProgress>();
        public List<string> AllEpisodeIds = new List<string>(); // list of all episode ids which have already been played
        public List<string> ShownPuzzleTutorials = new List<string>(); // list of puzzle tutorials asked to show
        public List<string> Inventory = new List<string>(); // Contains all the purchased active item ids

        public Dictionary<string, DateTime> ActiveOffers = new Dictionary<string, DateTime>();

        // not serialized
        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public bool QuitGameplayInCurrentSession;
        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public bool CrashedInLast24Hours;
        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public Dictionary<TutorialStep, int> DoneTutorialSteps = new Dictionary<TutorialStep, int>(); // maps un/done steps to their 1-indexed order

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public bool AskedForRatingInSession;


        // public methods
        public Player()
        {
            // Every new instance starts from Reset's defaults.
            Reset();
        }

        // properties
        public int Energy
        {
            get { return _energy; }

            // Negative values are stored as 0, and the same clamp applies to Cash and both hint
            // charges; Energy is not capped by MaxEnergy.
            set { _energy = Math.Max(0, value); }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public bool FullEnergy {
            get { return Energy >= MaxEnergy; }
        }

        public int Cash
        {
            get { return _cash; }

            set { _cash = Math.Max(0, value); }
        }

        public int RegularHintCharge
        {
            get { return _regularHintCharge; }

            set { _regularHintCharge = Math.Max(0, value); }
        }

        public int SuperHintCharge
        {
            get { return _superHintCharge; }

            set { _superHintCharge = Math.Max(0, value); }
        }

        public int MaxEnergy
        {
            get { return _maxEnergy; }

            // Values below 75 are raised to 75, so setting 50 stores 75.
            set { _maxEnergy = Math.Max(75, value); }
        }

        public string CurrentEpisodeId {
            // A linked episode's id takes precedence over the stored id, so the two can differ
            // after the id is set without relinking, as Reset does.
            get { return _currentEpisode != null ? _currentEpisode.Id : _currentEpisodeId; }
            set
            {
                if (value != null)
                {
                    // Non-null ids are recorded once in AllEpisodeIds, in the order they are first
                    // seen.
                    AllEpisodeIds.AddIfNotAlreadyPresent(value);
                }
                _currentEpisodeId = value;
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public Dictionary<string, GlobalEpisodeProgress> GlobalProgress;

        public Dictionary<string, EpisodeProgress> EpisodeProgresses {
            get { return _episodeProgresses; }
            set {
                if (value != null)
                {
                    foreach (KeyValuePair<string, EpisodeProgress> item in value)
                    {
                        // EpisodeProgress.Id is not serialized, so each entry recovers it from its
                        // key; a null map is stored as given.
                        item.Value.Id = item.Key;
                    }
                }
                _episodeProgresses = value;
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public Setting.Episode CurrentEpisode
        {
            get { return _currentEpisode; }
            set
            {
                // The id is set through the property first so that the episode is added to
                // AllEpisodeIds; null clears both the id and the link.
                CurrentEpisodeId = value != null ? value.Id : null;
                _currentEpisode = value;
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public int CurrentEpisodeIndex
        {
            // -1 when the current id is not in AllEpisodeIds.
            get { return AllEpisodeIds.IndexOf(CurrentEpisodeId); }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public string LastEpisodeId
        {
            get {
                // Expects at least one entry; on an empty list the indexer throws
                // ArgumentOutOfRangeException.
                return AllEpisodeIds[AllEpisodeIds.Count - 1];
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public Setting.ITask CurrentTask
        {
            get;
            set;
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public string LastCompletedTaskId
        {
            get
            {
                // Requires a linked CurrentEpisode; returns string.Empty when no task is completed
                // or the last one is null.
                if(CurrentEpisode.CompletedTasks.Any())
                {
                    Setting.ITask lastCompletedTask = CurrentEpisode.CompletedTasks.ElementAt(CurrentEpisode.CompletedTasks.Count() - 1);
                    if(lastCompletedTask != null)
                    {
                        return lastCompletedTask.Id;
                    }
                }
                return string.Empty;
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public Setting.Scene CurrentScene
        {
            get;
            set;
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public Setting.Dialogue CurrentDialogue
        {
            get;
            set;
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public Cutscene CurrentCutscene
        {
            get;
            set;
        }

        public List<int> TutorialStepsList
        {
            get
            {
                var result = new List<int>();
                // Flattens the dictionary into a list indexed by each step's integer value, with 0
                // in unused slots: steps 2→1 and 0→3 give [3, 0, 1].
                foreach (var pair in DoneTutorialSteps) {
                    int idx = (int) pair.Key,
                        value = pair.Value;
                    while (result.Count <= idx) result.Add(0);
                    result [idx] = value;
                }
                return result;
            }

            set {
                int[] definedStepIndices = Enum.GetValues(typeof(TutorialStep)).Cast<TutorialStep>().Select(t => (int) t).ToArray();

                // Only positive entries at indices that are defined enum values are copied in.
                // Zeros are skipped and existing entries are not cleared, so this merges into
                // DoneTutorialSteps.
                for (int i = 0; i < value.Count; i++) {
                    if (value [i] > 0 && definedStepIndices.Contains(i))
                        DoneTutorialSteps [(TutorialStep) i] = value [i];
                }
            }
        }


        // public methods
        public void Reset()
        {
            MaxEnergy = GameConstants.DEFAULT_PLAYER_ENERGY;
            Energy = GameConstants.DEFAULT_PLAYER_ENERGY;
            Cash = GameConstants.DEFAULT_PLAYER_CASH;
            RegularHintCharge = GameConstants.DEFAULT_REGULAR_HINT_CHARGES;
            SuperHintCharge = GameConstants.DEFAULT_SUPER_HINT_CHARGES;
            // AllEpisodeIds is replaced before CurrentEpisodeId is set, so the bundled first
            // episode becomes the first entry of the new list.
            AllEpisodeIds = new List<string>();
            CurrentEpisodeId = GameConstants.BUNDLED_EPISODES[0];
            ShownPuzzleTutorials = new List<string>();
            EpisodeProgresses = new Dictionary<string, EpisodeProgress>();
            TutorialIndex = 0;
            TotalScenesPlayed = 0;
            NextEnergyRechargeDate = 0;
            SessionData = new List<int>();
            MaxEnergyModDate = 0;
            RateApp = RateApp.Later;
            DoneTutorialSteps = new Dictionary<TutorialStep, int>();
            DailyRewardLastClaimedDay = 0;
            Inventory = new List<string>();
            // When a linked episode matches the reset id, its progress is cleared so the runtime
            // tasks and scenes drop their old state. Otherwise the link is dropped so the reset id
            // is the current one.
            if(CurrentEpisode != null)
            {
                // Compares the stored field, because the CurrentEpisodeId getter would return the
                // linked episode's id.
                if(_currentEpisodeId == CurrentEpisode.Id)
                {
                    CurrentEpisode.SetProgressAndTriggerRelinkOfSubProgresses(null);
                }
                else
                {
                    _currentEpisode = null;
                }
            }
        }

        public void SkipEpisodeIfNotAlreadyFinished(string episodeId)
        {
            EpisodeProgress episodeProgress = GetEpisodeProgress(episodeId);
            // Creates the progress entry if needed; finished episodes are left as they are.
            if (!episodeProgress.IsFinished)
            {
                episodeProgress.IsSkipped = true;
                // Requires CurrentEpisode to be linked; for the current episode, the updated
                // progress is handed back through SetProgressAndTriggerRelinkOfSubProgresses.
                if (episodeId == CurrentEpisode.Id)
                {
                    CurrentEpisode.SetProgressAndTriggerRelinkOfSubProgresses(episodeProgress);
                }
            }
        }

        // private methods
        private EpisodeProgress GetEpisodeProgress(string episodeId)
        {
            // Missing entries are created on demand and their id is recorded in AllEpisodeIds, so
            // this never returns null.
            if (!EpisodeProgresses.ContainsKey(episodeId))
            {
                EpisodeProgresses[episodeId] = new EpisodeProgress(episodeId);
                AllEpisodeIds.AddIfNotAlreadyPresent(episodeId);
            }
            return EpisodeProgresses[episodeId];
        }

        public bool HasTaskCompleted(string episodeId, string taskId)
        {
            // The AllEpisodeIds check keeps unknown episodes from gaining a progress entry through
            // GetEpisodeProgress. A finished episode answers false, because its CompletedTasks
            // getter returns an empty list.
            return AllEpisodeIds.Contains(episodeId) && GetEpisodeProgress(episodeId).CompletedTasks.Contains(taskId);
        }
    }
}
