/*
 * Connects the debug menu view to game signals for the current episode. OnRegister shows or hides
 * the menu from the stored unlock flag and subscribes to ToggleDebugMenuSignal and the view's
 * button signals; OnRemove undoes exactly those subscriptions. Opening the menu installs CloseMenu
 * as the back-button handler and lists the episode's tasks with their completion. Every button
 * except the mastery one closes the menu before dispatching its signal.
 */
using System.Collections.Generic;
using System.Linq;
using strange.extensions.mediation.impl;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;

namespace Alsanor.HiddenGame.Views.MainMenu
{
	/// <summary>
	/// Shows the debug menu while GameSettings.DebugUnlocked is set and turns its buttons into the
	/// debug signals, all for the current episode.
	/// </summary>
	public class DebugMenuMediator : Mediator
	{
		/// <summary>
		/// Mastery points added per press of the mastery button.
		/// </summary>
		private const int MASTERY_PER_PRESS = 1;

		[Inject]
		public DebugMenuView View { get; set; }

		[Inject]
		public GameSettings GameSettings { get; set; }

		[Inject]
		public Player Player { get; set; }

		[Inject]
		public ToggleDebugMenuSignal ToggleDebugMenuSignal { get; set; }

		[Inject]
		public ResetPlayerSignal ResetPlayerSignal { get; set; }

		[Inject]
		public ResetEpisodeProgressSignal ResetEpisodeProgressSignal { get; set; }

		[Inject]
		public DebugUnlockTaskSignal DebugUnlockTaskSignal { get; set; }

		[Inject]
		public AddMasteryToSceneProgressSignal AddMasteryToSceneProgressSignal { get; set; }

		public override void OnRegister()
		{
			// Sets the starting state from settings; later changes arrive through
			// ToggleDebugMenuSignal.
			View.SetUnlocked(GameSettings.DebugUnlocked);

			ToggleDebugMenuSignal.AddListener(View.SetUnlocked);
			View.MenuOpenedSignal.AddListener(HandleMenuOpened);
			View.CloseClickedSignal.AddListener(CloseMenu);
			View.TaskClickedSignal.AddListener(HandleTaskClicked);
			View.ResetPlayerClickedSignal.AddListener(HandleResetPlayerClicked);
			View.ResetEpisodeProgressClickedSignal.AddListener(HandleResetEpisodeProgressClicked);
			View.AddMasteryClickedSignal.AddListener(HandleAddMasteryClicked);
			View.LockClickedSignal.AddListener(HandleLockClicked);
		}

		public override void OnRemove()
		{
			ToggleDebugMenuSignal.RemoveListener(View.SetUnlocked);
			View.MenuOpenedSignal.RemoveListener(HandleMenuOpened);
			View.CloseClickedSignal.RemoveListener(CloseMenu);
			View.TaskClickedSignal.RemoveListener(HandleTaskClicked);
			View.ResetPlayerClickedSignal.RemoveListener(HandleResetPlayerClicked);
			View.ResetEpisodeProgressClickedSignal.RemoveListener(HandleResetEpisodeProgressClicked);
			View.AddMasteryClickedSignal.RemoveListener(HandleAddMasteryClicked);
			View.LockClickedSignal.RemoveListener(HandleLockClicked);
			// The handler is also popped here, so a view removed while the menu is open leaves no
			// back-button handler pointing at it.
			BackButtonView.PopBackButtonHandler(CloseMenu);
		}

		private void HandleMenuOpened()
		{
			// Popped first so reopening never stacks a second handler.
			BackButtonView.PopBackButtonHandler(CloseMenu);
			BackButtonView.PushBackButtonHandler(CloseMenu);

			var episode = Player.CurrentEpisode;
			// With no current episode, or no task list, the view gets an empty list; a task
			// without progress shows as not completed.
			var tasks = episode != null ? episode.Tasks : null;
			View.SetTasks(tasks == null
				? Enumerable.Empty<KeyValuePair<string, bool>>()
				: tasks.Select(t => new KeyValuePair<string, bool>(t.Id, t.Progress != null && t.Progress.Completed)));
		}

		private void CloseMenu()
		{
			BackButtonView.PopBackButtonHandler(CloseMenu);
			View.ShowMenu(false);
		}

		/// <summary>
		/// Unlocking completes the task's requirements (or resets a completed task), then the main
		/// menu reloads.
		/// </summary>
		private void HandleTaskClicked(string taskId)
		{
			// Closing first pops the back-button handler before the signal's handlers run.
			CloseMenu();
			DebugUnlockTaskSignal.Dispatch(taskId);
		}

		private void HandleResetPlayerClicked()
		{
			CloseMenu();
			ResetPlayerSignal.Dispatch(Player.CurrentEpisodeId);
		}

		private void HandleResetEpisodeProgressClicked()
		{
			CloseMenu();
			ResetEpisodeProgressSignal.Dispatch(Player.CurrentEpisodeId);
		}

		private void HandleAddMasteryClicked()
		{
			// The menu stays open, so each further press dispatches the signal again with the same
			// episode id and amount.
			AddMasteryToSceneProgressSignal.Dispatch(Player.CurrentEpisodeId, MASTERY_PER_PRESS);
		}

		private void HandleLockClicked()
		{
			CloseMenu();
			// Dispatching false reaches View.SetUnlocked through the listener added in OnRegister,
			// which locks the menu again.
			ToggleDebugMenuSignal.Dispatch(false);
		}
	}
}
