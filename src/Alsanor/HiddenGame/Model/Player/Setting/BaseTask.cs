/*
 * Defines the shared model for a task in an episode, typed by its progress class T and the item
 * type K it acts on. A task is read from data with ids only: ItemId, IconId, RequiredTasksIds and
 * the scene ids. Assigning Episode turns those ids into objects and then builds dialogue and
 * cutscene ids from CompleteId. The id getters read back from the resolved objects when they
 * exist, so saving writes the live links. Progress is created on demand and always points back at
 * its task, and the prerequisite list drives PossibleToStart, SuccedingTasks and Depth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DesignByContract;
using LitJson;
using Alsanor.HiddenGame.Model.General;
using Alsanor.HiddenGame.Model.Player.Progress;
using UnityEngine;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    [Serializable]
    public abstract class BaseTask<T, K> : IdBased, EpisodeObject, ITask
        where T : ITaskProgress, new()
        where K : IItem
    {
        private string _id;
        private T _progress;

        private string _itemId;
        private string _iconId;

        private Episode _episode;

        /// <summary>
        /// -1 means Depth has not been computed yet; after the first read the result is cached
        /// here.
        /// </summary>
        private int _depth = -1;

        /// <summary>
        /// Raw prerequisite ids from serialized data, kept until the Episode setter resolves them
        /// into RequiredTasks.
        /// </summary>
        private List<string> _requiredTasksIds = new List<string>();

        /// <summary>
        /// Every constructor chains here, so the lists are non-null after construction and Points
        /// starts at the game default. InitDialogues is virtual and runs during base construction,
        /// so an override runs after derived field initializers but before the derived constructor
        /// body.
        /// </summary>
        public BaseTask()
        {
            Points = Constants.GameConstants.DEFAULT_TASK_POINTS;
            RequiredTasks = new List<ITask>();
            SceneAccesses = new List<SceneAccess>();
            Rewards = new List<Reward>();
            Cutscenes = new List<Cutscene>();
            Rewards = new List<Reward>();
            InitDialogues();
        }

        public BaseTask(Episode episode) : this()
        {
            Episode = episode;
        }

        public BaseTask(Episode episode, K item) : this(episode)
        {
            Item = item;
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        ITaskProgress ITask.Progress
        {
            get { return Progress; }
            set { Progress = (T)value; }
        }

        IItem ITask.Item
        {
            get { return Item; }
            set { Item = (K)value; }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public virtual string TypeIconName
        {
            get
            {
                // The checks run in order, so a timed task about a puzzle still gets the puzzle
                // icon, and icon_scene is the fallback. IsSubclassOf is strict, so only types
                // derived from Puzzle or Character match, not those classes themselves.
                var iconName = "icon_scene";

                if (typeof(K).IsSubclassOf(typeof(Puzzle)))
                    iconName = "icon_puzzle";
                else if (typeof(K).IsSubclassOf(typeof(Character)))
                    iconName = "icon_dialogue";
                else if (typeof(ITimedTask).IsAssignableFrom(GetType()))
                    iconName = "icon_timer";

                return iconName;
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public virtual string CompleteId
        {
            get
            {
                // Contract check: CompleteId needs an Episode. For example, episode id "ep1" and
                // task id "findkey" give "ep1.findkey".
                Check.Require(Episode != null);
                return string.Format("{0}.{1}", Episode.Id, Id);
            }
        }

        public virtual string Id
        {
            get { return _id; }
            set
            {
                // Ids lose their spaces and are lowercased, so "Find Key" becomes "findkey", and
                // null stays null. If the task already belongs to an episode, the derived dialogue
                // and cutscene ids are rebuilt to match.
                _id = value == null ? value : value.Replace(" ", string.Empty).ToLower();

                if (this.Episode != null)
                    this.UpdateIds();
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public T Progress
        {
            get
            {
                // Created on first access with T's parameterless constructor and linked back to
                // this task, so callers never get null. Setting null only makes the next read
                // create a fresh instance.
                if (_progress == null)
                {
                    _progress = new T();
                    _progress.Task = this;
                }
                    
                return _progress;
            }
            set
            {
                _progress = value;

                if (_progress != null)
                    _progress.Task = this;
            }
        }

        public virtual bool PossibleToStart
        {
            get
            {
                // Startable when this task is incomplete and every prerequisite is completed; a
                // task without prerequisites only has to be incomplete.
                return (!Progress.Completed &&
                        (RequiredTasks.IsNullOrEmptyCollection() || RequiredTasks.All(task => task.Progress.Completed)));
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public virtual bool ShowHintInJournal
        {
            // The hint shows only for tasks started by hand that are startable and whose badge
            // cost the episode can pay. For example, 3 badges against a cost of 5 hides it. This
            // reads Episode.Progress, so Episode must be set.
            get { return (!StartImmediately && PossibleToStart && !(Episode.Progress.BadgesToUse < BadgesCost));}
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public virtual bool IsStoryTask { get { return TaskCategory == TaskCategory.Story; } }

        public virtual bool StartImmediately { get; set; }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public virtual string VariationName
        {
            // Base tasks have no variation, and the setter discards values, so only subclasses
            // that override it store one.
            get { return string.Empty; }
            set {}
        }

        public virtual bool SkipCompleteView { get; set; }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public virtual TaskCategory TaskCategory
        {
            // Every base task reports the Story category and ignores assignments; a subclass has
            // to override this to report another category.
            get { return TaskCategory.Story; }
            set {}
        }
        
        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public K Item { get; set; }

        /// <summary>
        /// Lets callers that hold only an IItem test whether it can become this task's K item.
        /// </summary>
        public bool ItemIsOfCorrectType(IItem item)
        {
            return (item is K);
        }

        public string ItemId
        {
            // Returns the resolved item's id when there is one, otherwise the raw id from data, so
            // saving keeps the link in both states.
            get { return Item != null ? Item.Id : _itemId; }
            set { _itemId = value; }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public IItem Icon { get; set; }

        public string IconId
        {
            // Same pattern as ItemId: the live icon's id wins over the stored one.
            get { return Icon != null ? Icon.Id : _iconId; }
            set { _iconId = value; }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public virtual Episode Episode
        {
            get { return _episode; }
            set
            {
                // Assigning an episode resolves the stored ids against it. Required tasks must
                // already be in the episode's task list at that moment; otherwise each one is
                // logged as an error and left out.
                _episode = value;
                if (_episode != null)
                {
                    // The loop iterates either a converted copy or the raw id list, never
                    // RequiredTasks itself, so adding to RequiredTasks inside the loop does not
                    // change the sequence being enumerated.
                    foreach (string requiredTaskId in RequiredTasksIds)
                    {
                        var task = _episode.Tasks.FirstOrDefault(t => t.Id.EqualsIgnoreCase(requiredTaskId));
                        if (task == null)
                            AlsanorDebug.LogError(string.Format("Deserialization Error: Could not find required task for id " +
                                                "'{0}' in episode, the 'requiring' task is: {1}", requiredTaskId, Id));
                        else
                            RequiredTasks.AddIfNotAlreadyPresent(task);
                    }

                    // The item lookup is typed by K and the scene lookup by Scene; the icon lookup
                    // is untyped because any item can serve as an icon.
                    if (!string.IsNullOrEmpty(ItemId))
                        Item = _episode.FindItem<K>(ItemId);

                    if (!string.IsNullOrEmpty(IconId))
                        Icon = _episode.FindItem(IconId);

                    foreach (SceneAccess sceneAccess in SceneAccesses)
                        if (!string.IsNullOrEmpty(sceneAccess.SceneId))
                            sceneAccess.Scene = _episode.FindItem<Scene>(sceneAccess.SceneId);

                    // Runs after the lookups, so the dialogue and cutscene ids use this episode's
                    // id.
                    UpdateIds();
                }
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public List<ITask> RequiredTasks { get; set; }

        public List<string> RequiredTasksIds
        {
            get
            {
                // Once prerequisites are resolved, their current ids are returned so that saved
                // data follows renames; before that, the raw ids from data are returned.
                return RequiredTasks.IsNullOrEmptyCollection() ?
                    _requiredTasksIds : RequiredTasks.ConvertAll(task => task.Id);
            }
            set { _requiredTasksIds = value; }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public IEnumerable<ITask> SuccedingTasks
        {
            get
            {
                // Re-evaluated on each enumeration: the tasks in the same episode that list this
                // task among their prerequisites. It is empty while no episode is set.
                return _episode == null
                    ? Enumerable.Empty<ITask>()
                    : from t in _episode.Tasks
                        where t.RequiredTasks.Contains(this)
                        select t;
            }
        }
        
        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public int Depth
        {
            get
            {
                 // Depth is the longest prerequisite chain: 0 with no prerequisites, otherwise one
                 // more than the deepest prerequisite. For example, prerequisites at depths 0 and
                 // 2 give 3. The value is cached on first read and is not recomputed if
                 // RequiredTasks changes later.
                 if (_depth == -1)
                    _depth = RequiredTasks.IsNullOrEmptyCollection() ? 0 :
                        RequiredTasks.Select(t=>t.Depth).Max() + 1;
                return _depth;
            }

        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public virtual int BadgesCost
        {
            // Base tasks cost nothing and the setter ignores values, so only overriding subclasses
            // such as ExamineClueTask keep a cost.
            get { return 0; }
            set {}
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public virtual int MissingGrind
        {
            // Badges still needed: 0 once completed, otherwise cost minus available badges, which
            // goes negative on a surplus. For example, cost 5 with 3 badges gives 2, and with 7
            // badges gives -2.
            get { return Progress.Completed ? 0 : BadgesCost - Episode.Progress.BadgesToUse; }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public virtual int CashCost
        {
            get { return 0; }
            set {}
        }

        public virtual int Points { get; set; }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public virtual string NameKey
        {
            // Localisation keys build on CompleteId, for example "ep1.findkey.Name". ButtonKey
            // uses the concrete class name instead, for example "CinematicTask.Button".
            get { return string.Format("{0}.Name", CompleteId); }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public virtual string ButtonKey
        {
            get { return string.Format("{0}.Button", GetType().Name); }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public string GytKey
        {
            get { return string.Format("{0}.Gyt", CompleteId); }
        }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public virtual string GrindKey
        {
            get { return "endroundscene.stars_grind.necessary"; }
        }

        public List<Reward> Rewards { get; set; }
        public List<SceneAccess> SceneAccesses { get; set; }
        public Dialogue DialogueStart { get; set; }
        public Dialogue DialogueComplete { get; set; }
        public List<Cutscene> Cutscenes { get; set; }

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public bool HasCutscene { get { return !Cutscenes.IsNullOrEmptyCollection(); } }
        
        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public Sprite Sprite
        {
            get
            {
                // An explicit icon takes precedence over the item's own sprite; the result is null
                // when neither is set.
                if (Icon != null)
                    return Icon.Sprite;

                if (Item != null)
                    return Item.Sprite;

                return null;
            }
        }

        /// <summary>
        /// Subclasses override this to create only the dialogues they use; UpdateIds skips any
        /// dialogue left null.
        /// </summary>
        protected virtual void InitDialogues()
        {
            DialogueStart = new Dialogue();
            DialogueComplete = new Dialogue();
        }

        /// <summary>
        /// Needs Episode, because CompleteId does, and a non-null Cutscenes list. It produces ids
        /// such as "ep1.findkey.dialogue_start", and each cutscene gets CompleteId plus its
        /// TaskState.
        /// </summary>
        public void UpdateIds()
        {
            if (DialogueStart != null)
                DialogueStart.Id = string.Format("{0}.dialogue_start", CompleteId);
            if (DialogueComplete != null)
                DialogueComplete.Id = string.Format("{0}.dialogue_complete", CompleteId);
            foreach (Cutscene cutscene in Cutscenes)
                cutscene.Id = string.Format("{0}.{1}", CompleteId, cutscene.TaskState);
        }

        public override string ToString()
        {
            return CompleteId;
        }
    }
}
