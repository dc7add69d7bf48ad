using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;

namespace Alsanor.HiddenGame.Views.MainMenu
{
	/// <summary>
	/// Debug menu of the main menu. Its open button shows only while the debug menu is unlocked
	/// (by the code in the password view, or in editor, CI and staging builds); the menu lists the
	/// current episode's tasks to unlock or reset, and the player and progress resets.
	/// </summary>
	public class DebugMenuView : View
	{
		[SerializeField]
		private Button _openButton;
		[SerializeField]
		private GameObject _menuPanel;
		[SerializeField]
		private Button _closeButton;
		[SerializeField]
		private Button _resetPlayerButton;
		[SerializeField]
		private Button _resetEpisodeProgressButton;
		[SerializeField]
		private Button _addMasteryButton;
		[SerializeField]
		private Button _lockButton;
		[SerializeField]
		private Transform _taskList;
		[SerializeField]
		private Button _taskButtonTemplate;

		internal Signal MenuOpenedSignal = new Signal();
		internal Signal CloseClickedSignal = new Signal();
		internal Signal ResetPlayerClickedSignal = new Signal();
		internal Signal ResetEpisodeProgressClickedSignal = new Signal();
		internal Signal AddMasteryClickedSignal = new Signal();
		internal Signal LockClickedSignal = new Signal();
		internal Signal<string> TaskClickedSignal = new Signal<string>();

		private readonly List<Button> _taskButtons = new List<Button>();

		protected override void Awake()
		{
			base.Awake();

			_openButton.onClick.AddListener(() => ShowMenu(true));
			_closeButton.onClick.AddListener(CloseClickedSignal.Dispatch);
			_resetPlayerButton.onClick.AddListener(ResetPlayerClickedSignal.Dispatch);
			_resetEpisodeProgressButton.onClick.AddListener(ResetEpisodeProgressClickedSignal.Dispatch);
			_addMasteryButton.onClick.AddListener(AddMasteryClickedSignal.Dispatch);
			_lockButton.onClick.AddListener(LockClickedSignal.Dispatch);

			_taskButtonTemplate.gameObject.SetActive(false);
			_menuPanel.SetActive(false);
		}

		public void SetUnlocked(bool unlocked)
		{
			_openButton.gameObject.SetActive(unlocked);
			if (!unlocked)
			{
				ShowMenu(false);
			}
		}

		public void ShowMenu(bool show)
		{
			_menuPanel.SetActive(show);
			if (show)
			{
				MenuOpenedSignal.Dispatch();
			}
		}

		/// <summary>
		/// One button per task, named after its id; a completed task is marked so a press resets
		/// it instead.
		/// </summary>
		public void SetTasks(IEnumerable<KeyValuePair<string, bool>> tasksCompleted)
		{
			foreach (var button in _taskButtons)
			{
				Destroy(button.gameObject);
			}
			_taskButtons.Clear();

			foreach (var task in tasksCompleted)
			{
				var taskId = task.Key;
				var button = ((GameObject)Instantiate(_taskButtonTemplate.gameObject)).GetComponent<Button>();
				button.transform.SetParent(_taskList, false);
				button.gameObject.name = taskId;
				button.gameObject.SetActive(true);

				var label = button.GetComponentInChildren<Text>(true);
				if (label == null)
				{
					var labelObject = new GameObject("Label");
					labelObject.transform.SetParent(button.transform, false);
					label = labelObject.AddComponent<Text>();
				}
				label.text = task.Value ? taskId + " (done)" : taskId;

				button.onClick.AddListener(() => TaskClickedSignal.Dispatch(taskId));
				_taskButtons.Add(button);
			}
		}
	}
}
