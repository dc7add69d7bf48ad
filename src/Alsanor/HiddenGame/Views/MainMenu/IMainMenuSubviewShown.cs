/*
 * Main menu subviews have both signals injected and report which subview type was shown.
 */
using System;
using Alsanor.HiddenGame.Controller;

namespace Alsanor.HiddenGame.Views.MainMenu
{
	public interface IMainMenuSubviewShown
	{
	    MainMenuSubviewShownSignal MainMenuSubviewShownSignal { get; set; }

        ShowEpisodeMapSignal ShowEpisodeMapSignal { get; set; }

	    void MainMenuSubviewShown(Type subView);
	}
}
