/*
 * Removes one episode from the player's episode list and progress map and saves the player
 * synchronously. It then unloads the current episode's assets and clears CurrentEpisode, whichever
 * episode that is.
 */
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service;

namespace Alsanor.HiddenGame.Controller.Common
{
    public class ResetEpisodeProgressCommand : Command
    {
        [Inject]
        public Player Player { get; set; }
        [Inject]
        public IStorageService StorageService { get; set; }
        [Inject]
        public string EpisodeId { get; set; }

        public override void Execute()
        {
            Player.AllEpisodeIds.Remove(EpisodeId);
            Player.EpisodeProgresses.Remove(EpisodeId);
            StorageService.SavePlayerState(Player, false);
            Player.CurrentEpisode.UnloadAssets();
            Player.CurrentEpisode = null;
        }
    }
}
