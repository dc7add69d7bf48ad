namespace Alsanor.HiddenGame.Model.Player.Progress
{
    using Setting;

    /// <summary>
    /// Completed by the trade itself; the traded badges are kept in EpisodeProgress.BadgesTraded.
    /// </summary>
    public class TradeBadgesTaskProgress : TaskProgress<TradeBadgesTask>
    {
        public TradeBadgesTaskProgress() {}
    }
}
