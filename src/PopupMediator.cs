/*
 * Routes ShowGenericPopupSignal to one GenericPopupView. A config whose id matches the view's id
 * opens the popup with that config when state is true and closes it when state is false. Configs
 * with other ids are ignored, so several popup views can listen to the same signal.
 */
using Alsanor.HiddenGame.Controller;

public class PopupMediator : strange.extensions.mediation.impl.Mediator
{
    [Inject]
    public ShowGenericPopupSignal ShowGenericPopupSignal { get; set; }

    [Inject]
    public Alsanor.HiddenGame.Views.Common.GenericPopupView Popup { get; set; }

    public override void OnRegister()
    {
        base.OnRegister();

        ShowGenericPopupSignal.AddListener(HandleShowGenericPopupListener);
    }

	public override void OnRemove()
	{
		base.OnRemove();
        ShowGenericPopupSignal.RemoveListener(HandleShowGenericPopupListener);

    }

    void HandleShowGenericPopupListener(bool state, Alsanor.HiddenGame.Views.Common.PopupConfig config)
    {
        if (Popup.id == config.id)
        {
            if (state)
            {
                Popup.Show(config);
            }
            else
            {
                Popup.Close();
            }
        }
    }
}
