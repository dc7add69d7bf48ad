/*
 * Runs the same cash purchase as unlocking the next episode, but reports it to tracking as an
 * episode preorder.
 */
namespace Alsanor.HiddenGame.Controller.EpisodeGate
{
    using Alsanor.HiddenGame.Model.Player.Progress;
    public class TryPreorderNextEpisodeCommand : TryUnlockNextEpisodeCommand
    {
        protected override PlayerItem PurchasedItem
        {
            get
            {
                return PlayerItem.EpisodePreorder;
            }
        }
    }
}
