/*
 * Runs at setup to hand models and signals to services that are not built through injection. It
 * gives the player, settings, episode manager and config to tracking, the UI flow and game state
 * to the memory manager, and the sync signal to the core service. It also hooks an exception
 * callback into ErrorAnalytics.
 */
namespace Alsanor.HiddenGame.Controller.Common {
    using strange.extensions.command.impl;
    using System;
    using Alsanor.Services.ErrorAnalytics;
	using Alsanor.HiddenGame;
	using Alsanor.HiddenGame.Android;
	using Alsanor.HiddenGame.Constants;
	using Alsanor.HiddenGame.Model.Player;
	using Alsanor.HiddenGame.Model.Player.Progress;
	using Alsanor.HiddenGame.Model.UI;
	using Alsanor.HiddenGame.Service;
	using Alsanor.HiddenGame.Service.Configuration;
	using Alsanor.Services.Utilities;
	using Alsanor.Threadsafe;
	using UnityEngine;

	public class AssignInjectionsToServicesCommand : Command {
		[Inject]
		public ITrackingService TrackingService { get; set; }

		[Inject]
		public IMemoryManager MemoryManager { get; set; }

		[Inject]
		public Player Player { get; set; }

		[Inject]
		public GameState GameState { get; set; }

		[Inject]
		public IEpisodeManager EpisodeManager { get; set; }

		[Inject]
		public GameSettings GameSettings { get; set; }

		[Inject]
		public UIFlowModel UIFlowModel { get; set; }

		[Inject]
		public IConfigService ConfigService { get; set; }

		[Inject]
		public ISbsCoreService SbsCoreService { get; set; }

		[Inject]
		public ITickService TickService { get; set; }

		[Inject]
		public ForceSyncCurrentSaveStateSignal ForceSyncCurrentSaveStateSignal { get; set; }

		[Inject]
		public ExceptionCaughtSignal ExceptionCaughtSignal { get; set; }

		[Inject]
		public ShowDiskErrorPopUpSignal ShowDiskErrorPopUpSignal { get; set; }

		public override void Execute()
		{
			TrackingService.InjectModels(Player, GameSettings, EpisodeManager, ConfigService);
			MemoryManager.Player = Player;
			MemoryManager.UIFlowModel = UIFlowModel;
            MemoryManager.GameState = GameState;
			SbsCoreService.ForceSyncCurrentSaveStateSignal = ForceSyncCurrentSaveStateSignal;
            // Gives the static progress spinner the tick service and the disk-error signal it
            // uses.
            ProgressSpinner.SetTickServiceAndErrorSignal(TickService, ShowDiskErrorPopUpSignal);
			ErrorAnalytics.SetExceptionCallback(HandleExceptionCallback);
		}

		private void HandleExceptionCallback(ParsedException exception)
		{
			// Each caught exception writes a crash marker named by the current UTC ticks, then
			// dispatches ExceptionCaughtSignal for other handlers.
			RetryIO.CreateFile(AppConstants.CRASH_MARKER_DIR + DateTime.UtcNow.Ticks);
			ExceptionCaughtSignal.Dispatch(exception);
		}
	}
}
