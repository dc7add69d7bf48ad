/*
 * Holds one scene's saved score and mastery, and derives its discovered, expanded and disabled
 * states from the episode's tasks. Each state is a nullable flag: null means not yet known. Once
 * Scene and its Episode are linked, the first read computes the state and caches it, while a
 * setter fixes it directly. The mastery helpers map scores onto the scene's
 * MasteryScoreRequirements thresholds.
 */
namespace Alsanor.HiddenGame.Model.Player.Progress
{
    using System;
    using System.Linq;
    using LitJson;
    using Setting;

    public class SceneProgress
    {
        // Serialized
        public int Highscore;
        public int TotalScore;
        /// <summary>
        /// Null until set or computed; reads while still unlinked give false.
        /// </summary>
        private bool? _discovered;
        private bool? _expanded;
        private bool? _disabled;
        public int Mastery;

        public SceneProgress() {}
        /// <summary>
        /// Requires a non-null scene, since its Id is copied at once; the parameterless constructor
        /// serves deserialization.
        /// </summary>
        public SceneProgress(Setting.Scene scene)
        {
            Scene = scene;
            Id = Scene.Id;
        }

        /// <summary>
        /// Serialized; EpisodeProgress matches saved entries to scenes by this id.
        /// </summary>
        public string Id { get; set; }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public bool Discovered
        {
            get
            {
                if(Scene != null && Scene.Episode != null && !_discovered.HasValue)
                {
                    // A scene counts as discovered when any open or completed task has it as its
                    // Item.
                    _discovered = Scene.Episode.OpenAndCompletedTasks.Any(t => t.Item == Scene);
                }

                return _discovered.HasValue ? _discovered.Value : false;
            }
            set {
                _discovered = value;
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public bool Expanded
        {
            get
            {
                if(Scene != null && Scene.Episode != null && !_expanded.HasValue)
                {
                    _expanded = ComputeSceneState(AccessType.SceneExpansion, AccessType.SceneContraction);
                }

                return _expanded.HasValue ? _expanded.Value : false;
            }
            set {
                _expanded = value;
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public bool Disabled
        {
            get
            {
                if(Scene != null && Scene.Episode != null && !_disabled.HasValue)
                {
                    _disabled = ComputeSceneState(AccessType.SceneLock, AccessType.SceneUnlock);
                }

                return _disabled.HasValue ? _disabled.Value : false;
            }
            set {
                _disabled = value;
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public int CalculatedMastery
        {
            get { return CalculateMastery(TotalScore); }
        }

        public int CalculateMastery(int forScore)
        {
            // Returns the first level whose threshold the score has not reached, capped at
            // MaxPossibleMastery: with thresholds [100, 250, 500] and a maximum of 3, a score of
            // 260 gives 2 and a score of 600 gives 3.
            for (var i = 0; i < Scene.MasteryScoreRequirements.Length && i <= Scene.MaxPossibleMastery; i++)
            {
                if (forScore < Scene.MasteryScoreRequirements[i])
                {
                    return i;
                }
            }

            return Scene.MaxPossibleMastery;
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public bool Completed {
            // Compares the stored Mastery field, not CalculatedMastery.
            get { return Mastery >= Scene.MaxPossibleMastery; }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public Scene Scene {
            get;
            set;
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public float ProgressToNextMastery {
            get
            {
                if (Completed)
                {
                    return 1;
                }

                // Width of the current band: Mastery 1 with thresholds [100, 250] spans 150
                // points, and level 0 counts from 0.
                int lastPoints = Scene.MasteryScoreRequirements[Mastery] - (Mastery > 0 ? Scene.MasteryScoreRequirements[Mastery - 1] : 0);
                // PointsToNextMastery is a float, so this divides without truncation: 50 points
                // left out of 150 gives about 0.67.
                return 1 - PointsToNextMastery / lastPoints;
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public float PointsToNextMastery {
            get {
                if (Completed)
                {
                    return 0;
                }
                // Mastery 1, a threshold of 250 and a TotalScore of 200 leave 50.
                return Scene.MasteryScoreRequirements[Mastery] - TotalScore;
            }
        }

        private bool ComputeSceneState(AccessType positiveType, AccessType negativeType)
        {
            bool state = false;

            // Walks the scene accesses of completed tasks in their order, and the last positive or
            // negative access wins, so an expansion followed by a contraction gives false.
            foreach (SceneAccess sceneAccess in Scene.Episode.CompletedTasks.SelectMany(t => t.SceneAccesses.FindAll(sa => sa.Scene == Scene)))
            {
                if (sceneAccess.Type == positiveType)
                {
                    state = true;
                }
                else if (sceneAccess.Type == negativeType)
                {
                    state = false;
                }
            }

            return state;
        }
    }
}
