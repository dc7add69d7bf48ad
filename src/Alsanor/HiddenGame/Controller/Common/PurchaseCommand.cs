/*
 * Credits a purchased product to the player, looked up by ProductId in the payment service. For a
 * pack, the pack id is added to the inventory, cash items are added to Cash directly, and other
 * items go through BuyItemsSignal. Any other product adds its amount plus its gifted amount to
 * Cash. After a known product the player is saved and success is signalled; an unknown id only
 * logs an error.
 */
using System;
using strange.extensions.command.impl;
using UnityEngine;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Controller.Common
{
    class PurchaseCommand : Command
    {
        [Inject]
        public Player Player { get; set; }
        [Inject]
        public string ProductId { get; set; }
        [Inject]
        public SaveCurrentPlayerSignal SaveCurrentPlayerSignal { get; set; }
        [Inject]
        public TransactionSucceededSignal TransactionSucceededSignal { get; set; }
        [Inject]
        public BuyItemsSignal BuyItemsSignal { get; set; }
        [Inject]
        public IPaymentService PaymentService { get; set; }

        public override void Execute()
        {
            var purchase = PaymentService.GetPurchase(ProductId);
            if (purchase != null)
            {
                if (purchase is PackConfig)
                {
                    // The pack's own id is stored in the inventory, in addition to the items it
                    // grants.
                    Player.Inventory.Add(purchase.id);

                    var pack = purchase as PackConfig;
                    foreach (ShopEntry item in pack.items)
                    {
                        if (item.playerItem == Model.Player.Progress.PlayerItem.Cash)
                        {
                            // For example, an amount of 100 with 20 gifted adds 120 cash.
                            Player.Cash += item.amount + item.gifted;
                        }
                        else
                        {
                            BuyItemsSignal.Dispatch(item);
                        }
                    }
                }
                else
                {
                    AlsanorDebug.Trace("Bought " + ProductId);

                    Player.Cash += purchase.amount + purchase.gifted;
                }
                // The save is dispatched before TransactionSucceededSignal, so listeners on that
                // signal see updated player data.
                SaveCurrentPlayerSignal.Dispatch();
                TransactionSucceededSignal.Dispatch(ProductId);
            }
            else
            {
                AlsanorDebug.LogError(new Exception("Couldn't buy product. No product with the id " + ProductId + " available."));
            }
        }
    }
}
