/*
 * Opens the item shop on a given product category. If no ItemShopContext is on the main view stack
 * yet, the base command loads the shop scene additively and the setup signal fires once the
 * context is handled. If the shop is already on the stack, it is set up again straight away with
 * the new category.
 */
using Alsanor.HiddenGame.Controller.GameFlow;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Setup;

namespace Alsanor.HiddenGame.Controller.ItemShop
{
public class ShowItemShopCommand : LoadAndRetainUntilContextStartedCommand
{

    [Inject]
    public ItemShopProductCategory ProductCategory { get; set; }
    
    [Inject]
    public SetupItemShopSignal SetupItemShopSignal { set; get; }
    
    [Inject]
    public UIFlowModel UIFlowModel { get; set; }

    protected override MainView MainView {
        get {
            return MainView.ItemShopScene;
        }
    }

    protected override bool LoadAdditively {
        get {
            return true;
        }
    }

    public override void Execute ()
    {
        // A null result means the shop is not loaded, so loading goes through base.Execute.
        // Otherwise only the category setup is sent.
        if(UIFlowModel.GetContextFromMainViewStack<ItemShopContext>() == null)
            base.Execute ();
        else
            SetupItemShopSignal.Dispatch(ProductCategory, null);
    }

    protected override void HandleContextAction(HiddenBaseContext context){
        // The base handling runs before setup so the shop context is in place when
        // SetupItemShopSignal is dispatched.
        base.HandleContextAction (context);
        SetupItemShopSignal.Dispatch(ProductCategory, null);
    }
}
}// namespace Alsanor.HiddenGame.Controller.ItemShop
