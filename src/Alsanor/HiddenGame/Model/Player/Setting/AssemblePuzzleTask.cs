/*
 * Configures a task tied to an AssemblePuzzle, with a badge cost that starts at the default
 * constant and can be changed. When TaskCategory holds anything other than its default value, the
 * name and grind localization keys switch to fixed puzzle-mission keys; otherwise the base keys
 * apply. MissingGrind comes from RelatedFindPuzzlePieceTask when one is linked, so the pieces
 * still to find drive this value. The category, the linked task and the key and grind overrides
 * are all kept out of JSON.
 */
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.Player.Progress;
using LitJson;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public class AssemblePuzzleTask : BaseTask<TaskProgress<AssemblePuzzleTask>, AssemblePuzzle>
    {
        int _badges = Constants.GameConstants.DEFAULT_BADGES_COST;
        public override int BadgesCost
        {
            get { return _badges; }
            set { _badges = value; }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing), NotLocalized]
        public override TaskCategory TaskCategory { get; set; }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing), NotLocalized]
        public override string NameKey
        {
            get
            {
                if(TaskCategory != default(TaskCategory))
                {
                    return "bonusmission.journal.puzzlemission.playpuzzle";
                }
                return base.NameKey;
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing), NotLocalized]
        public FindPuzzlePiecesTask RelatedFindPuzzlePieceTask;

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing), NotLocalized]
        public override string GrindKey
        {
            get
            {
                if(TaskCategory != default(TaskCategory))
                {
                    return "endroundscene.piece_grind.necessary";
                }
                return base.GrindKey;
            }
        }

        [JsonIgnore(JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing), NotLocalized]
        public override int MissingGrind
        {
            get
            {
                // With no linked piece task this falls back to the base count; the link is
                // excluded from JSON, so after deserialization it is null until assigned again.
                return RelatedFindPuzzlePieceTask == null ? base.MissingGrind : RelatedFindPuzzlePieceTask.MissingGrind;
            }
        }
    }
}
