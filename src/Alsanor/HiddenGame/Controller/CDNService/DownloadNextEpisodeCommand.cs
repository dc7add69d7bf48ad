/*
 * Starts background downloads of the episode after the player's last one, plus "aa_general", only
 * on Wi-Fi and only when that episode exists and is not bundled. The command is not retained, and
 * the completion callback only logs the result.
 */
namespace Alsanor.HiddenGame.Controller.CDNService {
    using Alsanor.HiddenGame.Constants;
	using Alsanor.HiddenGame.Service;
	using Alsanor.HiddenGame.Service.CDNService;
	using Alsanor.HiddenGame.Service.Configuration;

	public class DownloadNextEpisodeCommand : ADownloadCommand {
		public override void Execute()
		{
			var nextEpisodeId = EpisodeManager.GetNextEpisodeId(Player.LastEpisodeId);
			bool shouldTryDownload = nextEpisodeId != null && !GameConstants.IsBundledEpisode(nextEpisodeId) && AAContentManager.HasWifi;
			if (shouldTryDownload) {
				// Both updates share ShouldDownloadFile and the logging callback; foreground is
				// false here.
				AAContentManager.UpdateEpisode(nextEpisodeId, foreground: false, shouldDownload: ShouldDownloadFile, callback: HandleDownloadFinished);
				AAContentManager.UpdateEpisode("aa_general", foreground: false, shouldDownload: ShouldDownloadFile, callback: HandleDownloadFinished);
			}
		}

		private void HandleDownloadFinished(string episodeId, bool success)
		{
			if (success) {
				AlsanorDebug.Trace("FINISHED downloading " + episodeId);
			}
			else {
				AlsanorDebug.LogWarning("FAILED downloading " + episodeId);
			}
		}
	}
}
