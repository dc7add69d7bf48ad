/*
 * Saves the injected player through the storage service's async save, then dispatches
 * PlayerUpdatedSignal with that player right after the save call returns.
 */
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service;
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Common
{
	public class SaveCurrentPlayerCommand : Command
	{
		[Inject]
		public Player Player { get; set; }

        [Inject]
        public IStorageService StorageService { get; set; }

        [Inject]
        public PlayerUpdatedSignal PlayerUpdatedSignal { get; set; }

		public override void Execute()
		{
			StorageService.SavePlayerStateAsync(Player, false);
			PlayerUpdatedSignal.Dispatch(Player);
		}
    }
}
