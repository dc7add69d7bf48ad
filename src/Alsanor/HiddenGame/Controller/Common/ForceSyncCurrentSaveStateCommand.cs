/*
 * Saves the current player state through the storage service, passing true to
 * SavePlayerStateAsync.
 */
namespace Alsanor.HiddenGame.Controller.Common
{
	using Alsanor.HiddenGame.Model.Player;
	using Alsanor.HiddenGame.Model.Player.Progress;
	using Alsanor.HiddenGame.Service;
	using System;
	using strange.extensions.command.impl;
	
	public class ForceSyncCurrentSaveStateCommand : Command
	{
		
		[Inject]
		public Alsanor.HiddenGame.Model.Player.Progress.Player Player {
			get;
			set;
		}
		
		[Inject]
		public IStorageService StorageService { get; set; }
		
		public override void Execute()
		{
			// When syncing is not possible only a warning is logged; the save is still attempted.
			if (!StorageService.CanSync) {
				AlsanorDebug.LogWarning("Cannot force sync, either no connection or not authenticated with sbs.");
			}
			
			StorageService.SavePlayerStateAsync(Player, true);
		}
	}
}
