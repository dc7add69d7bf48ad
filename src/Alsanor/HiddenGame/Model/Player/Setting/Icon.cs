namespace Alsanor.HiddenGame.Model.Player.Setting
{
    /// <summary>
    /// An item that only provides a picture, e.g. for tasks that act on no episode item.
    /// </summary>
    public class Icon : Item, IdBased, EpisodeObject, IItem
    {
        public Icon() : base() { }
        public Icon(Episode episode) : base(episode) { }
        public Icon(Episode episode, string id) : base(episode, id) { }
    }
}
