using System.Linq;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Views.Common;
using Alsanor.Services.KeyValueStore;

namespace Alsanor.HiddenGame.Controller.SbsCommands
{
    /// <summary>
    /// Handles a request to switch the current episode, asking the player to confirm first.
    /// </summary>
    public class ProcessSetEpisodeSbsCommand : BaseSbsCommandProcessor
    {
        private string episodeId;
        private SbsCommand sbsCommand;

        [Inject]
        public LoadEpisodeSignal LoadEpisodeSignal { get; set; }

        [Inject]
        public ShowGenericPopupSignal ShowGenericPopupSignal { get; set; }

        [Inject]
        public IEpisodeManager EpisodeManager { get; set; }

        [Inject]
        public IStorageService StorageService { get; set; }

        [Inject]
        public CurrentEpisodeWasChangedSignal CurrentEpisodeWasChangedSignal { get; set; }

        [Inject]
        public Model.Player.Progress.Player Player { get; set; }

        public override void Execute()
        {
            // Each matching command overwrites the stored one, so with several queued only the
            // last popup's data is used.
            SbsAdminTool.ProcessCommands(ProcessCommand);
        }

        private bool ProcessCommand(SbsCommand command)
        {
            if (command.name != SbsCommandType.SetCurrentEpisodeId.ToString())
            {
                return false;
            }

            AlsanorDebug.LogWarning(command.id);
            sbsCommand = command;
            episodeId = command.args[0].ToString();
            ShowPopup();
            // Returns false even for a matched command, so the admin tool does not treat it as
            // consumed here; completion goes through FinishCommandAndSave.
            return false;
        }

        private void ShowPopup()
        {
            var config = PopupConfig.ProcessSetEpisodeSbsCommand;
            config.buttonCallbacks = new UnityEngine.Events.UnityAction[] { HandleOkButtonClicked, HandleCancelButtonClicked };
            // Shows the episode as a 1-based number, e.g. index 0 appears as 1.
            config.body = string.Format(Localization.GetText("mainmenu.admintool.setcurrentepisodeid", true), EpisodeManager.GetEpisodeIndex(episodeId) + 1);
            ShowGenericPopupSignal.Dispatch(true, config);
        }

        private void HandleOkButtonClicked()
        {
            SkipPreviousEpisodes();
            // Retained only on confirm, since completion then waits for the episode change signal.
            Retain();
            CurrentEpisodeWasChangedSignal.AddListener(FinishCommand);
            LoadEpisodeSignal.Dispatch(episodeId);
        }

        private void HandleCancelButtonClicked()
        {
            FinishCommand(episodeId);
        }

        private void FinishCommand(string episodeId)
        {
            // The change signal may report other episodes; only the requested one completes the
            // command.
            if (episodeId == this.episodeId)
            {
                SendTrackingCall(sbsCommand);
                SbsAdminTool.FinishCommandAndSave(sbsCommand);
                Release();
            }
        }

        /// <summary>
        /// Marks every episode listed before the target as skipped and saves; if the target is not
        /// in the list, every episode is skipped.
        /// </summary>
        private void SkipPreviousEpisodes()
        {
            var allOtherEpisodes = EpisodeManager
                .AllEpisodes
                .TakeWhile(id => id != episodeId).ToList();

            foreach(var id in allOtherEpisodes)
            {
                Player.SkipEpisodeIfNotAlreadyFinished(id);
            }

            StorageService.SavePlayerState(Player, false);
        }
    }
}
