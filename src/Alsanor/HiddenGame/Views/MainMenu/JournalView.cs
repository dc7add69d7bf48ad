/*
 * Renders the journal panel. It plays one legacy Animation forward to open and backward to close,
 * and builds task item views from a prefab, placing up to three in a vertical stack. Toggle
 * buttons and task clicks are turned into signals for the mediator, and a shown flag and an
 * interaction lock decide whether clicks and back presses are acted on. Items for newly unlocked
 * tasks are created hidden and later revealed with their own animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.signal.impl;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Views.Common;
using Alsanor.HiddenGame.Model.Localization;

namespace Alsanor.HiddenGame.Views.MainMenu
{
	public class JournalView : BaseView
	{
		[SerializeField]
		private List<Button> _toggleJournalButtons;
		[SerializeField]
		private TaskItemView _taskItemPrefab;
		[SerializeField]
		private Transform _taskItemsGroup;
		[SerializeField]
		private Text _gameFinaleTeaser;

		/// <summary>
		/// Whether the journal is open, as last set by AnimateJournal.
		/// </summary>
		private bool _journalShownStatus;
		internal Signal<ITask> TaskButtonClickedSignal = new Signal<ITask>();
		internal Signal<bool> ShowJournalSignal = new Signal<bool>();

		private List<TaskItemView> _taskItems = new List<TaskItemView>();
		public List<TaskItemView> TaskItems { get { return _taskItems; }}

		/// <summary>
		/// When true, task clicks are ignored and ShouldHandleBackButton returns false.
		/// </summary>
		internal bool interactionLocked;

		public bool ShouldHandleBackButton()
		{
			return _journalShownStatus && !interactionLocked;
		}

		protected override void Start()
		{
			base.Start();
			_toggleJournalButtons.ForEach(btn => btn.onClick.AddListener(ToggleJournalButtonTapped));
		}

		public void ToggleJournalButtonTapped()
		{
			ShowJournalSignal.Dispatch(!_journalShownStatus);
		}

		public void MoveJournal(bool state, Action<bool> completedAction)
		{
			// Coroutines cannot run on an inactive object, so the state is applied and the
			// callback fires at once.
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine(AnimateJournalWithCallback(state, completedAction));
			}
			else
			{
				AnimateJournal(state);
				completedAction(state);
			}
		}

		private void AnimateJournal(bool state)
		{
			if (state != _journalShownStatus)
			{
				_journalShownStatus = state;
				foreach (AnimationState animationState in animation)
				{
					animationState.speed = state ? 1 : -1;
					// Closing reverses playback from the mirrored point; for a 1 s clip at time
					// 0.3 the clip plays backward from 0.7, so a close started mid-open retraces
					// the same pose.
					animationState.time = state ? animationState.time : animationState.length - animationState.time;
				}
				animation.Play();
			}
		}

		IEnumerator AnimateJournalWithCallback(bool state, Action<bool> completedAction)
		{
			AnimateJournal(state);

			// Waits frame by frame until the animation stops, then unlocks interaction before
			// telling the mediator.
			while (animation.isPlaying)
			{
				yield return null;
			}

			interactionLocked = false;
			completedAction(state);
		}

		public void UpdateEpisodeGateTask(ShowEpisodeGateTask task)
		{
			foreach (var item in TaskItems)
			{
				// Every item holding a gate task gets the new task object.
				if (item.Task is ShowEpisodeGateTask)
				{
					item.Task = task;
				}
			}
		}

		public void UpdateTasks(IEnumerable<ITask> tasksToShow, IEnumerable<ITask> newTasksToShow)
		{
			interactionLocked = false;
			ClearOldTasks();

			int index = 0;
			foreach(var task in tasksToShow)
			{
				// Only the first three tasks get item views; later tasks are counted and skipped.
				if(index >= 3) {
					index++;
					continue;
				}

				TaskItemView ti = (Instantiate(_taskItemPrefab.gameObject) as GameObject).GetComponent<TaskItemView>();
				ti.Task = task;
				ti.name = index.ToString();
				ti.transform.SetParent(_taskItemsGroup);
				ti.transform.localScale = Vector3.one;

				// Stacks items downward by their own height; with 100-unit items the y positions
				// are 0, -100 and -200.
				ti.transform.localPosition = new Vector3(0, -(index) * ti.GetRectTransform().rect.height, 0);

				// Tasks that are still to be announced start hidden until ShowNewTasks reveals
				// them.
				ti.gameObject.SetActive(!newTasksToShow.Contains(task));
				ti.Clicked += TaskButtonClicked;
				_taskItems.Add(ti);

				index++;
			}
		}

		void ClearOldTasks()
		{
			for(int i = 0; i < _taskItems.Count; i++)
			{
				Destroy(_taskItems[i].gameObject);
			}

			_taskItems.Clear();
		}

		public void ShowNewTasks(IEnumerable<ITask> newTasks, Action shown)
		{
			interactionLocked = false;
			IEnumerable<TaskItemView> taskViews = TaskItems.Where(tiv => tiv.Task != null && newTasks.Contains(tiv.Task));
			int amount = taskViews.Count();
			if (amount == 0 && shown != null)
			{
				shown();
			}

			foreach(var taskView in taskViews)
			{
				taskView.gameObject.SetActive(true);
				// The callback fires once, after the last animation ends; with no matching views
				// it fires at once above.
				taskView.PlayNewTaskAnimation( () => { if (--amount <= 0 && shown != null) { shown(); };});
			}
		}

		void TaskButtonClicked(ITask task)
		{
			if (interactionLocked)
			{
				return;
			}

			TaskButtonClickedSignal.Dispatch(task);
		}

		public void ShowGameFinaleTeaser(bool status, int episodesLeftCount)
		{
			_gameFinaleTeaser.text = Localization.GetFormattedText("gamefinale.journal.message", episodesLeftCount);
			_gameFinaleTeaser.gameObject.SetActive(status);
		}
	}
}
