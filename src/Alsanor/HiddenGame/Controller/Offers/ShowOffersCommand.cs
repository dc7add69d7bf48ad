/*
 * Keeps the player's active offers in sync with the packs from the payment service and opens the
 * starter pack for the first pack that is still active. It does nothing for a reset player, when
 * the A/B config disables starter packs, or when no packs are configured. Offer entries hold the
 * time the offer was first shown. DateTime.MinValue marks an entry that has not been shown yet and
 * does not expire.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Controller.Offers
{
    public class ShowOffersCommand : Command
    {
        [Inject]
        public Player Player { get; set; }

        [Inject]
        public ITimeService ITimeService { get; set; }

        [Inject]
        public IPaymentService IPaymentService { get; set; }

        [Inject]
        public LoadStarterPackSignal LoadStarterPackSignal { get; set; }

        [Inject]
        public LoadMainViewSignal LoadMainViewSignal { get; set; }

        [Inject]
        public FeatureABTestConfigManager FeatureABTestConfigManager { get; set; }

        public override void Execute()
        {
            if (Player.Resetted)
            {
                return;
            }

            if (!FeatureABTestConfigManager.FeatureABConfig.starterPackEnabled)
            {
                return;
            }

            List<PackConfig> packs = IPaymentService.GetPacks();
            if (packs.IsNullOrEmptyCollection())
            {
                return;
            }

            RemoveOldOffers(packs);

            // Filters after pruning, so only packs that still have a live offer entry remain.
            // Their order follows the pack list.
            List<PackConfig> activePacks = packs.Where(p => Player.ActiveOffers.ContainsKey(p.id)).ToList();
            if (!activePacks.IsNullOrEmptyCollection())
            {
                LoadStarterPackSignal.Dispatch(activePacks.First());
            }
        }

        /// <summary>
        /// Duration minus time since the offer started. A 48-hour offer started 50 hours ago gives
        /// -2 hours. A null offer or one with no entry gives zero.
        /// </summary>
        public TimeSpan GetTimeLeft(PackConfig offer)
        {
            DateTime timeStarterPackStarted;
            if (offer != null)
            {
                if (Player.ActiveOffers.TryGetValue(offer.id, out timeStarterPackStarted))
                {
                    return TimeSpan.FromHours(offer.durationInHours) - (ITimeService.CurrentTime - timeStarterPackStarted);
                }
            }

            return TimeSpan.Zero;
        }

        /// <summary>
        /// A pack counts as expired when it has no entry, when its shown offer has run out of time,
        /// or when the pack id is already in the inventory. Never-shown entries are exempt from the
        /// time check.
        /// </summary>
        private bool IsExpired(PackConfig pack)
        {
            return !Player.ActiveOffers.ContainsKey(pack.id)
                    || (Player.ActiveOffers[pack.id] != DateTime.MinValue && GetTimeLeft(pack).TotalSeconds <= 0)
                    || Player.Inventory.Contains(pack.id);
        }

        public void RemoveOldOffers(List<PackConfig> packs)
        {
            // Keys are copied first because removing from a dictionary while enumerating it
            // throws.
            List<string> keys = new List<string>(Player.ActiveOffers.Keys);

            foreach (string key in keys)
            {
                PackConfig pack = packs.FirstOrDefault(p => p.id == key);
                // Entries whose pack id no longer appears in the configured packs are removed as
                // well.
                if (pack == null || IsExpired(pack))
                {
                    Player.ActiveOffers.Remove(key);
                }
            }
        }
    }
}
