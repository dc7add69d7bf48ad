/*
 * Blocks an episode that needs a newer app. When the episode manager reports this, the command
 * retains itself, fades to black and shows a force-update popup. The popup's single button opens
 * the update URL and quits the application. Otherwise the command completes and the sequence goes
 * on.
 */
using System;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Views.Common;
using Alsanor.HiddenGame.Views.MainMenu;
using strange.extensions.command.impl;
using UnityEngine.Events;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Controller.MainMenu
{
public class CheckEpisodeForAppUpdate : Command
{
	public CheckEpisodeForAppUpdate ()
	{
	}

	#region Properties

    [Inject]
	public string EpisodeId{ get; set; } 

    [Inject]
    public Model.Player.Progress.Player Player { get; set; }

    [Inject]
    public ShowGenericPopupSignal ShowGenericPopupSignal { set; get; }

    [Inject]
    public ShowLoadingMenuSignal ShowLoadingMenuSignal { set; get; }

    [Inject]
    public IEpisodeManager EpisodeManager { get; set; }

    private PopupConfig _popup;

	#endregion

	public override void Execute ()
	{
        bool needsUpdate = EpisodeManager.EpisodeNeedsAppUpdate(EpisodeId);
        
		if (needsUpdate) {
			// Retained so the sequence does not continue while the force-update popup is up.
			Retain ();
			ShowLoadingMenuSignal.Dispatch (LoadingState.FadeToBlack);
			ShowGenericPopupSignal.Dispatch (true, GetForceUpdatePopup());
		}
	}

	PopupConfig GetForceUpdatePopup ()
	{
		// The popup is built on the stored _popup field; its one button callback is
		// HandleForceUpdateClicked.
		_popup.id = GenericPopUpId.ForceUpdate;
		_popup.buttonCallbacks = new UnityAction[1] { HandleForceUpdateClicked };
		return _popup;
	}
	
	void HandleForceUpdateClicked ()
	{
		UnityEngine.Application.OpenURL (SbsConstants.UPDATE_URL);
		// Quit runs right after OpenURL, so the app closes once the update page has been
		// requested.
		UnityEngine.Application.Quit ();
	}

}
}
