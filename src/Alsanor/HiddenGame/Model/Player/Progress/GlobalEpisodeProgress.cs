/*
 * Holds one episode's player-wide progress totals for LitJson serialization and derives spendable
 * badges and completion flags from them. Id and the derived properties are skipped by JSON in both
 * directions, so Id must be assigned after loading. UpdateEpisodeValuesForGlobalProgress
 * recomputes the badge and scene totals from an episode's scenes.
 */
using System;
using LitJson;
using Alsanor.HiddenGame.Model.Player.Setting;

namespace Alsanor.HiddenGame.Model.Player.Progress
{
    public class GlobalEpisodeProgress
    {
        [JsonIgnore (
            JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public string Id;
        public int PlayableScenes;
        public int BadgesEarned;
        public int BadgesSpent;
        public int TotalBadges; //starting points for badge mastery
        public DateTime DateFinished;
        public int FinishedChallenges;

        public bool HasPreorderedNextEpisode;

        [JsonIgnore (
            JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public int BadgesToUse {
            // For example, 10 earned and 4 spent gives 6; the result is negative if more were
            // spent than earned.
            get { return BadgesEarned - BadgesSpent; }
        }

        [JsonIgnore (
            JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public bool IsFinished {
            // An unassigned DateTime field holds MinValue, so any real finish date marks the
            // episode finished.
            get { return DateFinished != DateTime.MinValue; }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public bool FinishedAllChallenges
        {
            get { return FinishedChallenges >= Constants.GameConstants.EPISODE_TOTAL_CHALLENGES; }
        }

        public static void UpdateEpisodeValuesForGlobalProgress(Episode episode, GlobalEpisodeProgress globalEpisodeProgress)
        {
            // Both totals are rebuilt from scratch and overwrite the stored values. For example,
            // scenes with mastery 3 and 5, only one of them discovered, give TotalBadges 8 and
            // PlayableScenes 1.
            var totalBadges = 0;
            var playableScenes = 0;

            foreach (var scene in episode.FindAllItems<Scene>())
            {
                totalBadges += scene.MaxPossibleMastery;

                if (scene.Progress.Discovered) 
                    playableScenes++;
            }

            globalEpisodeProgress.TotalBadges = totalBadges;
            globalEpisodeProgress.PlayableScenes = playableScenes;
        }
    }
}
