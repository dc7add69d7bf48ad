/*
 * Sets up the store again with the product ids currently known to the payment service and the
 * store public key from the constants. The data is passed to the store singleton's Setup.
 */
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.InAppPurchase;

namespace Alsanor.HiddenGame.Controller.Common
{
    public class ReinitializeStoreCommand : Command
    {
        [Inject]
        public IPaymentService PaymentService { get; set; }

        public override void Execute()
        {
            StoreInitData initData = new StoreInitData();
            initData.productIds = PaymentService.ProductIds;
            initData.publicKey = SbsConstants.GOOGLE_STORE_PUBLIC_KEY;
            Store.GetStore().Setup(initData);
        }
    }
}
