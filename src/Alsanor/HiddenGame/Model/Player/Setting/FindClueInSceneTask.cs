/*
 * A task on a Scene that keeps a list of Clue objects to find and persists them only as ids.
 * CluesToFind is excluded from JSON while CluesToFindIds is not, so after loading only the ids are
 * known. Assigning Episode resolves each id to the first episode item whose id matches, ignoring
 * case. Reading CluesToFindIds while resolved clues exist rebuilds the id list from them, which
 * keeps the two lists in step.
 */
using System.Collections.Generic;
using LitJson;
using System.Linq;
using Alsanor.HiddenGame.Model.Player.Progress;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public class FindClueInSceneTask : BaseTask<TaskProgress<FindClueInSceneTask>, Scene>
    {
        List<Clue> _cluesToFind = new List<Clue>();
        List<string> _cluesToFindIds = new List<string>();


        public FindClueInSceneTask()
            : base()
        {
        }

        public FindClueInSceneTask(Episode episode)
            : base(episode)
        {
        }

        public FindClueInSceneTask(Episode episode, Scene item)
            : base(episode, item)
        {
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
        public override Episode Episode
        {
            get
            {
                return base.Episode;
            }
            set
            {
                base.Episode = value;
                if (value != null)
                {
                    // An id with no matching item, or whose item is not a Clue, becomes a null
                    // entry rather than being dropped, so the list keeps its length and order.
                    CluesToFind = CluesToFindIds.ConvertAll(clueId => value.Items.FirstOrDefault(item => item.Id.EqualsIgnoreCase(clueId)) as Clue);
                }
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing), NotLocalized]
        public List<Clue> CluesToFind
        {
            get { return _cluesToFind ?? (_cluesToFind = new List<Clue>()); }
            set { _cluesToFind = value; }
        }

        public List<string> CluesToFindIds
        {
            get
            {
                if (!CluesToFind.IsNullOrEmptyCollection())
                {
                    // Null clues are skipped, so an unresolved id drops out of the ids once any
                    // other clue has been resolved.
                    return _cluesToFindIds = CluesToFind.Where(c => c != null)
                        .Select(c => c.Id)
                        .ToList();
                }

                // Used only while no clue is resolved, which is the state straight after
                // deserialization.
                return _cluesToFindIds ?? (_cluesToFindIds = new List<string>());
            }
            set { _cluesToFindIds = value; }
        }

        public override string VariationName { get; set; }
    }
}
