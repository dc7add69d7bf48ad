/*
 * Ends the command sequence when no episode follows the player's current one, and shows a
 * thank-you popup instead.
 */
using System;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Views.Common;
using Alsanor.HiddenGame.Views.MainMenu;
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.Services.ErrorAnalytics;

namespace Alsanor.HiddenGame.Controller.MainMenu
{
public class CheckEndOfContentCommand : Command
{
	public CheckEndOfContentCommand ()
	{
	}

	#region Properties

	[Inject]
	public Model.Player.Progress.Player Player { get; set; }
    
    [Inject]
    public ShowThankyouPopupSignal ShowThankyouPopupSignal { set; get; }
    
    [Inject]
    public ShowLoadingMenuSignal ShowLoadingMenuSignal { set; get; }
    
    [Inject]
    public LoadingFadeoutCompletedSignal LoadingFadeoutCompletedSignal { set; get; }

    [Inject]
    public IEpisodeManager EpisodeManager { get; set; }

    #endregion

    public override void Execute ()
	{
        // With no current episode, the check starts from GameConstants.FIRST_EPISODE; otherwise it
        // uses the current episode's Id.
        string currentEpisodeId = Player.CurrentEpisode == null ? GameConstants.FIRST_EPISODE : Player.CurrentEpisode.Id;
        bool hasNextEpisode = EpisodeManager.HasNextEpisode(currentEpisodeId);

        if (!hasNextEpisode) {
            // Fail runs before the popup so the rest of the sequence is stopped. When a next
            // episode exists the command just completes.
            Fail();
            ShowThankyouPopupSignal.Dispatch();
        }
	}
}
}
