/*
 * Applies queued admin-tool commands to the injected Player one at a time, and each applied
 * command opens a popup whose button callback moves on to the next. Execute builds the map from
 * type to handler, hands AddCommandToQueue to SbsAdminTool so that supported commands are
 * collected, and then starts draining the queue through Next. The command stays retained across
 * the popup callbacks and is released in Finish, which saves the player once if any command was
 * attempted.
 */
using System;
using System.Collections.Generic;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Views.Common;
using Alsanor.Services.ErrorAnalytics;
using Alsanor.Services.KeyValueStore;

namespace Alsanor.HiddenGame.Controller.SbsCommands
{
    public class ProcessSbsCommandsForPlayerItemsCommand : BaseSbsCommandProcessor
    {
        /// <summary>
        /// Key for the popup body text; the command type's name in lowercase fills the slot, so
        /// AddCash gives mainmenu.admintool.addcash.
        /// </summary>
        private const string LOCA_KEY_FORMAT = "mainmenu.admintool.{0}";

        /// <summary>
        /// Maps each supported type to its handler. It also serves as the filter in
        /// AddCommandToQueue, so it must be built before commands are collected.
        /// </summary>
        private Dictionary<SbsCommandType, Action<SbsCommand>> commandMapping;
        /// <summary>
        /// Pending commands in arrival order; Next removes them from the front.
        /// </summary>
        private List<SbsCommand> queue = new List<SbsCommand>();
        /// <summary>
        /// Set as soon as any command is attempted, including ones that fail, so Finish saves only
        /// if at least one command was processed.
        /// </summary>
        private bool needsSaving;

        [Inject]
        public Model.Player.Progress.Player Player { get; set; }

        [Inject]
        public IStorageService IStorageService { get; set; }

        [Inject]
        public PlayerUpdatedSignal PlayerUpdatedSignal { get; set; }

        [Inject]
        public ShowGenericPopupSignal ShowGenericPopupSignal { get; set; }

        [Inject]
        public UpdateTopBarBadgesSignal UpdateTopBarBadgesSignal { get; set; }

        [Inject]
        public MainMenuMediatorResetSignal MainMenuMediatorResetSignal { get; set; }

        [Inject]
        public AddMasteryToSceneProgressSignal AddMasteryToSceneProgressSignal { get; set; }

        public override void Execute()
        {
            // Keeps the command alive after Execute returns, because the queue is drained through
            // popup callbacks; the Release call in Finish ends it.
            Retain();

            SetupCommandMapping();

            SbsAdminTool.ProcessCommands(AddCommandToQueue);
            // Starts the chain; if no command was queued, this goes straight to Finish and
            // releases.
            Next();
        }

        public void ProcessCommand(SbsCommand command)
        {
            needsSaving = true;

            try
            {
                // Runs the handler. A missing argument, a failed unboxing cast on args or any
                // exception from the handler ends up in the catch.
                commandMapping[command.Type](command);
                // Reads the amount a second time, only to build the popup text.
                int amount = (int)command.args[0];
                ShowPopup(GetBodyText(command.Type, amount));
                PlayerUpdatedSignal.Dispatch(Player);
                SendTrackingCall(command);
            }
            catch (Exception e)
            {
                AlsanorDebug.LogWarning("FAILED", command.name, e);
                Log.Warning(e);
                command.result = "failed";
                // No popup is shown after a failure, so the chain continues here instead of in
                // HandlePopupClosed.
                Next();
            }
        }

        private void SetupCommandMapping()
        {
            commandMapping = new Dictionary<SbsCommandType, Action<SbsCommand>>
            {
                { SbsCommandType.SetCash,                SetCash },
                { SbsCommandType.AddCash,                AddCash },
                { SbsCommandType.AddBadges,              AddBadges },
                { SbsCommandType.SetEnergy,              SetEnergy },
                { SbsCommandType.AddEnergy,              AddEnergy },
                { SbsCommandType.SetDailyRewardDelta,    SetDailyRewardsDelta },
                { SbsCommandType.SetMaxEnergy,           SetMaxEnergy },
            };
        }

        void AddBadges(SbsCommand command)
        {
            int amount = (int)command.args[0];

            var entityId = (string)command.args[1];

            // Badges are added only to an episode the player already has progress for; unknown ids
            // are skipped without any popup text changing.
            if (Player.EpisodeProgresses.ContainsKey(entityId))
            {
                AlsanorDebug.LogWarning(entityId);
                AddMasteryToSceneProgressSignal.Dispatch(entityId, amount);

                // The top bar is refreshed only when the target episode is the current one.
                if (Player.CurrentEpisodeId == entityId)
                {
                    // Update the badge label in the main menu
                    UpdateTopBarBadgesSignal.Dispatch(Player.CurrentEpisode.Progress.BadgesToUse);
                    MainMenuMediatorResetSignal.Dispatch();
                }
            }
        }

        void AddEnergy(SbsCommand command)
        {
            int amount = (int)command.args[0];
            Player.Energy += amount;
        }

        void SetEnergy(SbsCommand command)
        {
            int amount = (int)command.args[0];
            Player.Energy = amount;
        }

        void AddCash(SbsCommand command)
        {
            int amount = (int)command.args[0];
            Player.Cash += amount;
        }

        void SetCash(SbsCommand command)
        {
            int amount = (int)command.args[0];
            Player.Cash = amount;
        }

        void SetDailyRewardsDelta(SbsCommand command)
        {
            int amount = (int)command.args[0];
            // Clamped at zero: a last claimed day of 3 with an amount of -5 gives 0 rather than
            // -2.
            Player.DailyRewardLastClaimedDay = Math.Max(0, Player.DailyRewardLastClaimedDay + amount);
        }

        void SetMaxEnergy(SbsCommand command)
        {
            int amount = (int)command.args[0];
            Player.MaxEnergy = amount;
        }

        void AddMaxEnergy(SbsCommand command)
        {
            int amount = (int)command.args[0];
            Player.MaxEnergy += amount;
        }

        private string GetBodyText(SbsCommandType type, int amount)
        {
            string locaKey = string.Format(LOCA_KEY_FORMAT, type.ToString().ToLower());
            return Localization.GetFormattedText(locaKey, amount);
        }

        private void ShowPopup(string body)
        {
            var config = PopupConfig.ProcessSbsCommandForPlayerItem;
            config.body = body;
            // The single button callback continues the queue when the popup closes.
            config.buttonCallbacks = new UnityEngine.Events.UnityAction[] { HandlePopupClosed };
            ShowGenericPopupSignal.Dispatch(true, config);
        }

        private void HandlePopupClosed()
        {
            AlsanorDebug.Trace("close popup");
            Next();
        }

        private void Next()
        {
            // With queue [A, B], the first call processes A and leaves [B], and the call from A's
            // popup processes B.
            if (queue.Count > 0)
            {
                var command = queue[0];
                queue.RemoveAt(0);
                ProcessCommand(command);
            }
            else
            {
                Finish();
            }
        }

        private void Finish()
        {
            // One save covers the whole batch, after the last command.
            if (needsSaving)
            {
                IStorageService.SavePlayerState(Player, false);
            }

            Release();
        }

        private bool AddCommandToQueue(SbsCommand command)
        {
            // Types without a handler are rejected with false and never queued, so the lookup in
            // ProcessCommand always finds the type.
            if (commandMapping.ContainsKey(command.Type))
            {
                AlsanorDebug.Trace("command.Type", command.Type);
                queue.Add(command);
                return true;
            }

            return false;
        }
    }
}
