using LitJson;

namespace Alsanor.HiddenGame.Model.Player.Setting
{
    /// <summary>
    /// Evidence the player finds in scenes and examines in tasks.
    /// </summary>
    public class Clue : Item, IdBased, EpisodeObject, IItem
    {
        /// <summary>
        /// The values index the clue-found effects of the HUD, so their order matters.
        /// </summary>
        public enum ClueAnimationType
        {
            Default,
            Cardboard3DFlip
        }

        public Clue() : base() { }
        public Clue(Episode episode) : base(episode) { }
        public Clue(Episode episode, string id) : base(episode, id) { }

        /// <summary>
        /// Chosen when the clue is found in a round.
        /// </summary>
        [JsonIgnore(JsonIgnoreWhen.Deserializing | JsonIgnoreWhen.Serializing)]
        public ClueAnimationType AnimationType { get; set; }
    }
}
