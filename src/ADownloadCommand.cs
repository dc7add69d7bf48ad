/*
 * Base class for download commands that show a generic popup, which each subclass supplies through
 * the abstract popup property, and keep that popup on screen when the app resumes. ShowPopup(true)
 * subscribes to the awake-from-background signal and ShowPopup(false) unsubscribes, so each show
 * should be paired with a hide.
 */
using System;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Views.Common;
using Player = Alsanor.HiddenGame.Model.Player.Progress.Player;

public abstract class ADownloadCommand : strange.extensions.command.impl.Command
{
    protected PopupConfig _popup;

    protected abstract PopupConfig popup { get; }

    [Inject]
    public AwakeFromBackgroundSignal AwakeFromBackgroundSignal { get; set; }

    [Inject]
    public ShowGenericPopupSignal ShowGenericPopupSignal { get; set; }

    [Inject]
    public Player Player { get; set; }

    [Inject]
    public GameSettings GameSettings { get; set; }

    [Inject]
    public ToggleAllowMobileDownloadsSignal ToggleAllowMobileDownloadsSignal { get; set; }

    /// <summary>
    /// Defaults to 3; subclasses override it to change it.
    /// </summary>
    protected virtual int Timeout
    {
        get { return 3; }
    }

    /// <summary>
    /// Dispatches the popup as shown again after a resume; this handler is only subscribed between
    /// ShowPopup(true) and ShowPopup(false).
    /// </summary>
    protected void HandleAwakeFromBackground()
    {
        ShowGenericPopupSignal.Dispatch(true, popup);
    }

    protected void ShowPopup(bool state)
    {
        if (state)
        {
            AwakeFromBackgroundSignal.AddListener(HandleAwakeFromBackground);
        }
        else
        {
            AwakeFromBackgroundSignal.RemoveListener(HandleAwakeFromBackground);
        }

        ShowGenericPopupSignal.Dispatch(state, popup);
    }

    protected void HandlePopupToggleChanged(bool state)
    {
        // Set allow mobile downloads to given state
        ToggleAllowMobileDownloadsSignal.Dispatch(state);
        // Update the popup toggle state
        ShowGenericPopupSignal.Dispatch(true, popup);
    }
}
