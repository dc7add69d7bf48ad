/*
 * Refreshes localization texts while a loading screen covers the game. It loads the general texts,
 * updates the dialogue configuration for the current episode, and then fetches episode and general
 * localization in parallel. Each result installs the dictionary for the current language. The
 * command is retained from the start and released in Finish after both fetches, which also ends
 * the loading screen.
 */
using strange.extensions.command.impl;
using System.Collections.Generic;
using System.Linq;
using Promises;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;

namespace Alsanor.HiddenGame.Controller
{
	public class UpdateLocalisationCommand : Command
	{

		[Inject]
		public Player Player { get; set; }

		[Inject]
		public ShowLoadingMenuSignal ShowLoadingMenuSignal { get; set; }

		public override void Execute ()
		{
            ShowLoadingMenuSignal.Dispatch(LoadingState.FadeToLoadingMenu);
			
			// Retained because the work completes in promise callbacks on the main thread; Finish
			// releases it.
			Retain();
			AlsanorDebug.Log ("update general loca");
			Localization.LoadGeneral();
			DialogueConfigurationUpdater.UpdateDialogueConfiguration (Player.CurrentEpisode, true)
			.QueueOnMainThread ((episode) => {
				// Waits for both fetches. Finish runs on success or on failure, so the loading
				// screen ends and the command is released either way.
				Promises.Promise.All(
					GoogleLocalizationUpdater.UpdateEpisodeLocalization(episode).QueueOnMainThread(HandleEpisodeLocalizationLoaded).Wrap<object>(),
					GoogleLocalizationUpdater.UpdateGeneralLocalization().QueueOnMainThread(HandleGeneralLocalizationUpdated).Wrap<object>()
				).QueueOnMainThread((result) => {
					Finish ();		
				}, (error) => {
					AlsanorDebug.Log ("update localisation failed: " + error);
					Finish ();
				});
			});
		}

		private void Finish ()
		{
			AlsanorDebug.Log ("Release");
			ShowLoadingMenuSignal.Dispatch (LoadingState.End);
			Release ();
		}

		private void HandleEpisodeLocalizationLoaded(Dictionary<string, Dictionary<string, string>> episodeDicts)
		{
			AlsanorDebug.Log("done episode");
			// Copies the current language's table with case-insensitive keys, so text lookups
			// ignore case. The downloaded data must contain the language's ISO code.
			Localization.SetEpisodeDict(new Dictionary<string, string>(episodeDicts[Localization.Language.ToIsoCode()], System.StringComparer.OrdinalIgnoreCase));
		}

		private void HandleGeneralLocalizationUpdated(Dictionary<string, Dictionary<string, string>> generalDicts)
		{
			AlsanorDebug.Log("done general");
			// Same handling as the episode table, applied to the general texts.
			Localization.SetGeneralDict(new Dictionary<string, string>(generalDicts[Localization.Language.ToIsoCode()], System.StringComparer.OrdinalIgnoreCase));
		}
	}
}
