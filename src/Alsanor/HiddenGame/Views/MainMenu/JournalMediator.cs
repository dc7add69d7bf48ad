/*
 * Drives the main-menu journal panel. It slides the panel in and out, lists the current episode's
 * open tasks and refreshes timed tasks and the episode gate task once per second. Opening or
 * closing goes through MoveJournal, which a busy flag guards. The slide's completion callback
 * clears that flag and, after a close, removes the back-button handler that opening added. Task
 * data is rebuilt on every episode progress update. Each rebuild re-reads the running timer tasks
 * and keeps a per-second listener while any of them remain.
 */
using System.Collections.Generic;
using System.Linq;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.Services;
using strange.extensions.mediation.impl;

namespace Alsanor.HiddenGame.Views.MainMenu
{
	public class JournalMediator : Mediator, IMainMenuSubviewShown
	{
		[Inject] public JournalView View { get; set; }
		[Inject] public ProcessTaskSignal ProcessTaskSignal { get; set; }
		[Inject] public EpisodeProgressUpdatedSignal EpisodeProgressUpdatedSignal { get; set; }
		[Inject] public MainMenuSubviewShownSignal MainMenuSubviewShownSignal { get; set; }
		[Inject] public ShowEpisodeMapSignal ShowEpisodeMapSignal { get; set; }
		[Inject] public MoveBottomBarSignal MoveBottomBarSignal { get; set; }
		[Inject] public ShowJournalSignal ShowJournalSignal { get; set; }
		[Inject] public ShowNewTasksInJournalSignal ShowNewTasksInJournalSignal { get; set; }
		[Inject] public ShowEpisodeGateSignal ShowEpisodeGateSignal { get; set; }
		[Inject] public PlaySFXSignal PlaySFXSignal { get; set; }
		[Inject] public Player Player { get; set; }
		[Inject] public IEpisodeManager EpisodeManager { get; set; }
		[Inject] public ShowNextMainMenuAnimationSignal ShowNextMainMenuAnimationSignal { get; set; }
		[Inject] public CheckToShowJournalSignal CheckToShowJournalSignal { get; set; }
		[Inject] public LoadGlobalMapSceneSignal LoadGlobalMapSceneSignal { get; set; }
		[Inject] public GameState GameState { get; set;  }
		[Inject] public LoadEpisodeSignal LoadEpisodeSignal { get; set; }
		[Inject] public EpisodeGateConfigManager EpisodeGateConfigManager { get; set; }
		[Inject] public CanDoTryDoSignal CanDoTryDoSignal { get; set; }
		[Inject] public TimerPriceConfigManager TimerPriceConfigManager { get; set; }
		[Inject] public ITickService TickService { get; set; }


		/// <summary>
		/// The first open episode-gate task of the current episode, or null when there is none; the
		/// per-second gate update writes time and state into it.
		/// </summary>
		private ShowEpisodeGateTask _episodeGateTask;

		/// <summary>
		/// True from the start of a slide until HandleJournalAnimated runs; while set, further open
		/// or close requests are dropped.
		/// </summary>
		private bool _journalAnimating;

		private bool _journalOpen;

		/// <summary>
		/// Timed tasks that have started but cannot yet be completed, as re-read by
		/// FetchRunningTimerTasks.
		/// </summary>
		private List<ITimedTask> _runningTimerTasks;

		public override void OnRegister()
		{
			base.OnRegister();

			EpisodeProgressUpdatedSignal.AddListener(HandleEpisodeProgressUpdated);
			MainMenuSubviewShownSignal.AddListener(MainMenuSubviewShown);

			View.ShowJournalSignal.AddListener(MoveJournal);
			View.TaskButtonClickedSignal.AddListener(HandleTaskButtonClicked);

			ShowJournalSignal.AddListener(MoveJournal);
			ShowNewTasksInJournalSignal.AddListener(HandleShowNewTasksUnlocked);
			CanDoTryDoSignal.AddListener(HandleTryDoSucessfullyStarted);
			
			// Fills the view at once so it does not wait for the first progress update.
			UpdateTasks();
			TryDisplayEpisodeFinaleTeaser();
		}
		
		public override void OnRemove()
		{
			EpisodeProgressUpdatedSignal.RemoveListener(HandleEpisodeProgressUpdated);
			MainMenuSubviewShownSignal.RemoveListener(MainMenuSubviewShown);

			View.ShowJournalSignal.RemoveListener(MoveJournal);
			View.TaskButtonClickedSignal.RemoveListener(HandleTaskButtonClicked);

			ShowJournalSignal.RemoveListener(MoveJournal);
			ShowNewTasksInJournalSignal.RemoveListener(HandleShowNewTasksUnlocked);
			CanDoTryDoSignal.RemoveListener(HandleTryDoSucessfullyStarted);

			TickService.SecondsUpdateSignal.RemoveListener(UpdateTimerTasks);
			TickService.SecondsUpdateSignal.RemoveListener(UpdateEpisodeGateTask);
			// Removing the back handler here keeps a destroyed mediator's handler off the
			// back-button stack if the journal was open when it was removed.
			BackButtonView.PopBackButtonHandler(HandleBackButtonPressed);
		}

		private void MoveJournal(bool status)
		{
			if (_journalAnimating)
			{
				return;
			}
			_journalAnimating = true;
			_journalOpen = status;

			// The view calls HandleJournalAnimated when the slide ends, or at once if its object
			// is inactive, and that clears _journalAnimating.
			View.MoveJournal(status, HandleJournalAnimated);

			MoveBottomBarSignal.Dispatch(status);
			PlaySFXSignal.Dispatch(status ? "journal_in" : "journal_out");

			if (status)
			{
				// Other subview mediators close on this; this mediator also gets the dispatch but
				// ignores it because the type is its own view's.
				MainMenuSubviewShownSignal.Dispatch(View.GetType());
				// Pushed only when opening; it is popped in HandleJournalAnimated once a close has
				// finished.
				BackButtonView.PushBackButtonHandler(HandleBackButtonPressed);
			}
			else
			{
				ShowEpisodeMapSignal.Dispatch();
			}
		}
		
		private void HandleBackButtonPressed()
		{
			// The view returns false when it is not shown or interaction is locked, so back
			// presses during a started action do nothing.
			if (!View.ShouldHandleBackButton())
			{
				return;
			}

			if (_journalAnimating)
			{
				return; 
			}
			MoveJournal(false);
		}

		private void HandleEpisodeProgressUpdated(EpisodeProgress episodeProgress)
		{
			UpdateTasks();
		}

		private void HandleShowNewTasksUnlocked()
		{
			// New task items were created inactive by UpdateTasks; this reveals and animates them,
			// and the unlocked list is cleared only after every animation ends.
			View.ShowNewTasks(GameState.UnlockedTasksToShow, HandleNewTasksShown);
		}

		private void HandleNewTasksShown()
		{
			GameState.ClearUnlockedTasksToShow();
			ShowNextMainMenuAnimationSignal.Dispatch();
		}

		private void HandleJournalAnimated(bool statusOnFinish)
		{
			_journalAnimating = false;
			if (!statusOnFinish)
			{
				BackButtonView.PopBackButtonHandler(HandleBackButtonPressed);
			}
			ShowNextMainMenuAnimationSignal.Dispatch();
		}

		/// <summary>
		/// Locks task buttons after an action has started; the view unlocks them when a slide ends,
		/// tasks are rebuilt or new tasks are shown.
		/// </summary>
		private void HandleTryDoSucessfullyStarted()
		{
			View.interactionLocked = true;
		}

		private void HandleTaskButtonClicked(ITask task)
		{
			// Both tracking origins are set before dispatch so that task processing and any round
			// it starts are attributed to the journal.
			GameState.TrackingTaskCompletedOrigin = GameState.TrackingStartOfRoundOrigin = TrackingOrigin.Journal;
			ProcessTaskSignal.Dispatch(task);
		}

		public void MainMenuSubviewShown(System.Type viewType)
		{
			// Closes the journal only when a different subview appears while the journal is open.
			if (viewType != View.GetType() && _journalOpen)
			{
				MoveJournal(false);
			}
		}

		private void UpdateTasks()
		{
			var episode = Player.CurrentEpisode;
			_episodeGateTask = episode.FindOpenTasks<ShowEpisodeGateTask>().FirstOrDefault();
			
			// The gate countdown is ticked only while this object is active in the hierarchy.
			if (_episodeGateTask != null && gameObject.activeInHierarchy)
			{
				TickService.SecondsUpdateSignal.AddListener(UpdateEpisodeGateTask);
			}

			View.UpdateTasks(episode.OpenTasks, GameState.UnlockedTasksToShow);

			// Runs one update at once so labels are correct before the first tick, then keeps
			// ticking while timers run.
			if (FetchRunningTimerTasks())
			{
				UpdateTimerTasks(0f);
				TickService.SecondsUpdateSignal.AddListener(UpdateTimerTasks);
			}
		}

		private void UpdateEpisodeGateTask(float elapsedTime)
		{
			if (_episodeGateTask != null)
			{
				// Time left and state are recomputed from configuration each second instead of
				// being counted down locally.
				_episodeGateTask.TimeLeft = EpisodeGateConfigManager.RemainingUnlockTimeForNextEpisode(Player.CurrentEpisodeId);
				_episodeGateTask.State = GetEpisodeGateState();

				View.UpdateEpisodeGateTask(_episodeGateTask);
			}
		}

		private void UpdateTimerTasks(float elapsedTime)
		{
			foreach (var task in _runningTimerTasks)
			{
				UpdateTimerTask(task);
			}
			// Re-reads the list after updating. When no started, not-yet-completable timed task is
			// left, the per-second listener removes itself.
			if (!FetchRunningTimerTasks())
			{
				TickService.SecondsUpdateSignal.RemoveListener(UpdateTimerTasks);
			}
		}

		private void UpdateTimerTask(ITimedTask task)
		{
			// Tasks that have not started have no timer to show.
			if (!task.Progress.Started)
			{
				return;
			}

			var taskView = View.TaskItems.Find(tv => tv.Task == task);
			if (taskView != null)
			{
				if (task.Progress.CanBeCompleted)
				{
					// A timer skipped by buying during this session has its button disabled rather
					// than being offered for completion.
					if (task.Progress.SkippedByBuyingInSession)
					{
						taskView.EnableButton(false);
					}
					else
					{
						taskView.UpdateDisplay();
						// A finished timer may call for the journal to be shown.
						CheckToShowJournalSignal.Dispatch();
					}
				}
				else
				{
					// Still running, so the remaining time and the current skip price are shown.
					taskView.UpdateTimerTaskLabelsAndIcons(TimerPriceConfigManager.GetSkipPrice(task));
				}
			}
			else
			{
				// The view builds items only for the first three open tasks, so a running timer
				// task outside them has no item and lands here.
				var reason = "Missing TaskItemView for running timer task!";
				var contextData = new Dictionary<string, object>();
				contextData.Add("Running Timer Task", task.CompleteId);

				Services.ErrorAnalytics.Log.Error(reason, null, contextData);
			}
		}

		private EpisodeGateState GetEpisodeGateState()
		{
			return EpisodeManager.GetEpisodeGateState();
		}

		private bool FetchRunningTimerTasks()
		{
			_runningTimerTasks = Player.CurrentEpisode.FindOpenTasks<ITimedTask>()
			                           .Where(task => task.Progress.Started && !task.Progress.CanBeCompleted)
			                           .ToList();
			return !_runningTimerTasks.IsNullOrEmptyCollection();
		}

		private void TryDisplayEpisodeFinaleTeaser()
		{
			int episodesLeftCount = EpisodeManager.GetEpisodesLeftCount(Player.CurrentEpisodeIndex);
			// The teaser shows only when between one and GAME_FINALE_TEASER_EPISODES_COUNT
			// episodes remain; at zero it stays hidden.
			bool statusShown = episodesLeftCount <= Constants.GameConstants.GAME_FINALE_TEASER_EPISODES_COUNT && episodesLeftCount > 0;
			View.ShowGameFinaleTeaser(statusShown, episodesLeftCount);
		}
	}
}
