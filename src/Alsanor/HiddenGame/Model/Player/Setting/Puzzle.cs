/*
 * Abstract base for puzzle items, with a bonus energy reward and a time limit, both 20 by default,
 * and an optional related clue.
 */
using System;
using LitJson;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    public abstract class Puzzle : Item, IdBased, EpisodeObject, IItem
    {
        private int _bonusEnergyReward = 20;
        
        private int _timeLimitInSeconds = 20;

        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public Clue RelatedClue;

        private string _relatedClueId;

        public string VariationName;

        public Puzzle() { }
        public Puzzle(Episode episode) : base(episode) { }
        public Puzzle(Episode episode, string id) : base(episode, id) { }

        public int BonusEnergyReward
        {
            get { return _bonusEnergyReward; }
            set { _bonusEnergyReward = value; }
        }

        public int TimeLimitInSeconds
        {
            get { return _timeLimitInSeconds; }
            set { _timeLimitInSeconds = value; }
        }
        
        public string RelatedClueId
        {
            // Serialized as the resolved clue's id when RelatedClue is set, otherwise as the
            // stored id.
            get { return RelatedClue != null ? RelatedClue.Id : _relatedClueId; }
            set { _relatedClueId = value; }
        }

        protected override string SpriteId
        {
            // With a related clue, the puzzle shows that clue's icon; without one, it falls back
            // to its own id as the sprite key.
            get { return RelatedClueId != null ? RelatedClueId.ToLower() : base.SpriteId; }
        }
    }
}
