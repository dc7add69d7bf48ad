namespace Alsanor.HiddenGame.Model.Player.Setting
{
    /// <summary>
    /// A person of the story the player talks to or watches.
    /// </summary>
    public class Character : Item, IdBased, EpisodeObject, IItem
    {
        public Character() : base() { }
        public Character(Episode episode) : base(episode) { }
        public Character(Episode episode, string id) : base(episode, id) { }
    }
}
