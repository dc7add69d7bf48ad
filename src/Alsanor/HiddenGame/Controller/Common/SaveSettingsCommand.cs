/*
 * Saves the injected settings through the storage service's async save, then dispatches
 * GameSettingsUpdatedSignal right after the save call returns.
 */
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Service;

namespace Alsanor.HiddenGame.Controller.Common
{
	public class SaveSettingsCommand : Command
	{
        [Inject]
        public GameSettings GameSettings { get; set; }
        [Inject]
        public IStorageService StorageService { get; set; }
        [Inject]
        public GameSettingsUpdatedSignal GameSettingsUpdatedSignal { get; set; }

		public override void Execute()
		{
            StorageService.SaveSettingsAsync(GameSettings);
			GameSettingsUpdatedSignal.Dispatch(GameSettings);
		}
    }
}
