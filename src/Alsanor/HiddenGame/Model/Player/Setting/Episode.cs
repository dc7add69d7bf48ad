using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.Characters;
using Alsanor.HiddenGame.Model.Data;
using Alsanor.HiddenGame.Model.General;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Alsanor.HiddenGame.Model.Player.Progress;
using UnityEngine;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    /// <summary>
    /// One episode as read from its setting file: its items (scenes, clues, characters, puzzles)
    /// and tasks. Each time Id, Items or Tasks is assigned, the items and tasks are linked to the
    /// episode again, so tasks resolve their items and requirements whatever the order of the
    /// file. The player's progress is attached at runtime, as are the loaded assets.
    /// </summary>
    public class Episode : IdBased
    {
        private string _id;
        private List<Item> _items = new List<Item>();
        private List<ITask> _tasks = new List<ITask>();
        private EpisodeAudio _episodeAudio = new EpisodeAudio();
        private Cutscene _trailer;
        private EpisodeProgress _progress;

        private readonly List<SceneBackground> _sceneBackgrounds = new List<SceneBackground>();
        private readonly Dictionary<string, CharacterData> _characterDatas =
            new Dictionary<string, CharacterData>(StringComparer.OrdinalIgnoreCase);

        public string Id
        {
            get { return _id; }
            set
            {
                _id = value;
                Link();
            }
        }

        public List<Item> Items
        {
            get { return _items; }
            set
            {
                _items = value ?? new List<Item>();
                Link();
            }
        }

        public List<ITask> Tasks
        {
            get { return _tasks; }
            set
            {
                _tasks = value ?? new List<ITask>();
                Link();
            }
        }

        public EpisodeAudio EpisodeAudio
        {
            get { return _episodeAudio; }
            set { _episodeAudio = value ?? new EpisodeAudio(); }
        }

        /// <summary>
        /// The episode's trailer video; its Id always follows the episode id.
        /// </summary>
        public Cutscene Trailer
        {
            get
            {
                if (_trailer == null)
                {
                    _trailer = new Cutscene();
                }
                _trailer.Id = DataConstants.GetTrailerId(Id);
                return _trailer;
            }
            set { _trailer = value; }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public EpisodeData Data { get; set; }

        /// <summary>
        /// The attached progress. Without one, a new progress is made that keeps the present
        /// scene progresses.
        /// </summary>
        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public EpisodeProgress Progress
        {
            get
            {
                if (_progress == null)
                {
                    _progress = new EpisodeProgress(Id);
                    _progress.SceneProgress = FindAllItems<Scene>().Select(scene => scene.Progress).ToList();
                    _progress.SetEpisodeAndRelinkSubProgresses(this);
                }
                return _progress;
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public IEnumerable<ITask> OpenTasks
        {
            get { return _tasks.Where(task => task.PossibleToStart); }
        }

        /// <summary>
        /// In the order they were completed.
        /// </summary>
        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public IEnumerable<ITask> CompletedTasks
        {
            get { return _tasks.Where(task => task.Progress.Completed).OrderBy(task => task.Progress.CompletionTimestamp); }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public IEnumerable<ITask> OpenAndCompletedTasks
        {
            get { return _tasks.Where(task => task.Progress.Completed || task.PossibleToStart); }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public bool HasOpenStoryTasks
        {
            get { return OpenTasks.Any(task => task.IsStoryTask); }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public bool HasOpenBonusTasks
        {
            get { return OpenTasks.Any(task => task.TaskCategory == TaskCategory.Bonus); }
        }

        /// <summary>
        /// Loaded scene backgrounds, the most recently used last.
        /// </summary>
        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public List<SceneBackground> SceneBackgrounds
        {
            get { return _sceneBackgrounds; }
        }

        /// <summary>
        /// Loaded dialogue characters by speaker id.
        /// </summary>
        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public Dictionary<string, CharacterData> CharacterDatas
        {
            get { return _characterDatas; }
        }

        /// <summary>
        /// Ids are compared the way items store them: without spaces and ignoring case.
        /// </summary>
        public T FindItem<T>(string id) where T : IItem
        {
            string normalizedId = NormalizeId(id);
            return _items.OfType<T>().FirstOrDefault(item => string.Equals(item.Id, normalizedId, StringComparison.OrdinalIgnoreCase));
        }

        public IItem FindItem(string id)
        {
            return FindItem<IItem>(id);
        }

        public List<T> FindAllItems<T>() where T : IItem
        {
            return _items.OfType<T>().ToList();
        }

        public IEnumerable<Scene> FindAllPlayableScenes()
        {
            return FindAllItems<Scene>().Where(scene => scene.Playable);
        }

        /// <summary>
        /// Playable scenes that are not yet mastered.
        /// </summary>
        public IEnumerable<Scene> FindIncompleteScenes()
        {
            return FindAllPlayableScenes().Where(scene => !scene.Progress.Completed);
        }

        public IEnumerable<T> FindTasks<T>()
        {
            return _tasks.OfType<T>();
        }

        public IEnumerable<T> FindOpenTasks<T>()
        {
            return OpenTasks.OfType<T>();
        }

        /// <summary>
        /// Adds a task made at runtime (post-story and bonus tasks). Ids need not be unique.
        /// </summary>
        public T CreateAndAddTask<T>(string id) where T : ITask, new()
        {
            var task = new T();
            task.Id = id;
            _tasks.Add(task);
            task.Episode = this;
            return task;
        }

        /// <summary>
        /// Attaches saved progress, or with null a new one, to the tasks and scenes. The old
        /// state of tasks and scenes is dropped without touching the progress it came from.
        /// </summary>
        public void SetProgressAndTriggerRelinkOfSubProgresses(EpisodeProgress progress)
        {
            if (progress != null && progress.Episode == this)
            {
                // Progress attached again: its lists are first taken from the live scenes and
                // timers, which are reset below.
                progress.SceneProgress = progress.SceneProgress;
                progress.StartedTimerTasks = progress.StartedTimerTasks;
            }

            _progress = new EpisodeProgress(Id);
            foreach (ITask task in _tasks)
            {
                task.Progress.Reset();
            }
            foreach (Scene scene in FindAllItems<Scene>())
            {
                scene.Progress = null;
            }

            _progress = progress ?? new EpisodeProgress(Id);
            _progress.SetEpisodeAndRelinkSubProgresses(this);
        }

        public SceneBackground GetSceneBackground(string completeSceneId)
        {
            return _sceneBackgrounds.FirstOrDefault(sceneBackground => sceneBackground != null &&
                string.Equals(sceneBackground.name, completeSceneId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Moves the background to the end, as the most recently used.
        /// </summary>
        public void AddSceneBackground(SceneBackground sceneBackground)
        {
            _sceneBackgrounds.Remove(sceneBackground);
            _sceneBackgrounds.Add(sceneBackground);
        }

        public CharacterData GetCharacterData(string speakerId)
        {
            CharacterData characterData;
            return speakerId != null && _characterDatas.TryGetValue(speakerId, out characterData) ? characterData : null;
        }

        public void AddCharacterData(CharacterData characterData)
        {
            if (characterData != null)
            {
                _characterDatas[characterData.name] = characterData;
            }
        }

        /// <summary>
        /// Frees the assets loaded for the episode: backgrounds, characters, scene bundles and
        /// its icons.
        /// </summary>
        public void UnloadAssets()
        {
            foreach (SceneBackground sceneBackground in _sceneBackgrounds.Where(sb => sb != null))
            {
                foreach (LayerSprite layerSprite in sceneBackground.AllSprites)
                {
                    if (layerSprite != null && layerSprite.Sprite != null)
                    {
                        UnityEngine.Object.DestroyImmediate(layerSprite.Sprite, true);
                    }
                }
                UnityEngine.Object.DestroyImmediate(sceneBackground, true);
            }
            _sceneBackgrounds.Clear();

            foreach (CharacterData characterData in _characterDatas.Values.Where(cd => cd != null))
            {
                UnityEngine.Object.DestroyImmediate(characterData, true);
            }
            _characterDatas.Clear();

            foreach (Scene scene in FindAllItems<Scene>().Where(s => s.Bundle != null))
            {
                scene.Bundle.Unload(true);
                scene.Bundle = null;
            }

            if (Data != null)
            {
                Data.Clear();
                UnityEngine.Object.DestroyImmediate(Data, true);
                Data = null;
            }

            Resources.UnloadUnusedAssets();
        }

        public override string ToString()
        {
            return Id;
        }

        /// <summary>
        /// Tasks wait for the items: linked without them, they would drop the ids of their clues.
        /// </summary>
        private void Link()
        {
            foreach (Item item in _items.Where(item => item != null))
            {
                item.Episode = this;
            }
            if (_items.Count == 0)
            {
                return;
            }
            foreach (ITask task in _tasks.Where(task => task != null).ToList())
            {
                task.Episode = this;
            }
        }

        private static string NormalizeId(string id)
        {
            return id == null ? null : id.Replace(" ", string.Empty);
        }
    }
}
