/*
 * Buys a shop entry with in-game cash. When the price is covered, the cash is deducted and the
 * entry's items are granted to the player. The player is then saved, success is signalled and the
 * purchase is tracked; otherwise only a failure is signalled.
 */
namespace Alsanor.HiddenGame.Controller.Common {
    using strange.extensions.command.impl;
	using System;
	using Alsanor.HiddenGame;
	using Alsanor.HiddenGame.Model.Player;
	using Alsanor.HiddenGame.Model.Player.Progress;
	using Alsanor.HiddenGame.Service;
	using Alsanor.HiddenGame.Service.Configuration;

	internal class BuyItemsCommand : Command {
		// Models
		[Inject]
		public Player Player { get; set; }

		[Inject]
		public ShopEntry ShopEntry { get; set; }

		// Signals
		[Inject]
		public SaveCurrentPlayerSignal SaveCurrentPlayerSignal { get; set; }

		[Inject]
		public BuyItemsSuccessSignal BuyItemsSuccessSignal { get; set; }

		// Services
		[Inject]
		public ITrackingService TrackingService { get; set; }

		public override void Execute()
		{
            // With too little cash nothing changes and only the failure result is dispatched.
            if (Player.Cash < ShopEntry.price) {
                BuyItemsSuccessSignal.Dispatch(ShopEntry, false);
                return;
            }

            Player.Cash -= ShopEntry.price;
            // grant items to the player
            int boughtAmount = ShopEntry.amount + ShopEntry.gifted;
            switch (ShopEntry.playerItem) {
                case PlayerItem.Energy:
                    Player.Energy += boughtAmount;
                    break;
                case PlayerItem.HintToken:
                    Player.RegularHintCharge += boughtAmount;
                    break;
                case PlayerItem.SuperHintToken:
                    Player.SuperHintCharge += boughtAmount;
                    break;
                case PlayerItem.EnergyBarExtension:
                    // An energy bar extension is granted once per unique identifier. When it is
                    // already owned nothing is added, but the price has already been taken and
                    // success is still dispatched.
                    if (!Player.Inventory.Contains(ShopEntry.uniqueItemIdentifier)) {
                        Player.MaxEnergy += boughtAmount;
                        Player.Inventory.Add(ShopEntry.uniqueItemIdentifier);
                        // Buying an extension also refills energy: MaxEnergy 20 plus 5 gives 25,
                        // and energy at 12 is raised to 25.
                        if (Player.Energy < Player.MaxEnergy) {
                            Player.Energy = Player.MaxEnergy;
                        }
                    }
                    break;
            }
            SaveCurrentPlayerSignal.Dispatch();
            BuyItemsSuccessSignal.Dispatch(ShopEntry, true);
			TrackingService.TrackInGamePurchase(ShopEntry.playerItem, ShopEntry.price, boughtAmount);
		}
	}
}
