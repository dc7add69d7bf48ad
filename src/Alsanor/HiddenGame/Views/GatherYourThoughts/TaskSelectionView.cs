/*
 * Shows the choice of follow-up tasks as buttons, filling as many as there are buttons or tasks,
 * whichever is fewer. It then slides the group in and enables the buttons only when that animation
 * has finished. A click passes the chosen task to the supplied callback and hides the selection.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.Player.Setting;

namespace Alsanor.HiddenGame.Views.GatherYourThoughts
{
	public class TaskSelectionView : MonoBehaviour
	{
		[SerializeField]
		private List<Button> _taskButtons;

		[SerializeField]
		private Text _questionLabel;

		public void Show(GatherYourThoughtsTask task, ITask[] followupTasks, Action<ITask> handleTaskSelected)
		{
			gameObject.SetActive(true);
			_questionLabel.text = Localization.GetText(task.QuestionLocaKey);

			for (var i = 0; i < _taskButtons.Count && i < followupTasks.Length; i++)
			{
				var followupTask = followupTasks[i];
				_taskButtons[i].GetComponent<Image>().sprite = followupTask.Sprite;

				var taskText = Localization.GetText(followupTask.GytKey);
				// When the localized text for GytKey equals the key itself, ignoring case, the
				// localized name is shown instead.
				if (followupTask.GytKey.EqualsIgnoreCase(taskText))
				{
					taskText = Localization.GetText(followupTask.NameKey);
				}
				_taskButtons[i].SetText(taskText);
				// Listeners from a previous Show are removed before the current task's handler is added.
				_taskButtons[i].onClick.RemoveAllListeners();
				// followupTask is declared inside the loop, so each lambda keeps its own task.
				_taskButtons[i].onClick.AddListener(() =>
				{
					handleTaskSelected(followupTask);
					gameObject.SetActive(false);
				});
				// Buttons stay disabled until MoveInAndEnableButtonsAfterwards finishes, so no
				// choice can be made while the group slides in.
				_taskButtons[i].enabled = false;
			}

			//Align group in middle of visible area
			var rect = GetComponent<RectTransform>();
			// Needs a CanvasScaler on a parent, as its reference resolution is read below.
			var scaler = GetComponentInParent<CanvasScaler>();

			var maxX = 0f;
			for (int i = 0; i < _taskButtons.Count; i++)
			{
				maxX = Math.Max(maxX, _taskButtons[i].GetRectTransform().anchorMax.x);
			}

			// Example: a reference width of 1080 and a largest anchorMax.x of 1 give x = 1080.5.
			var x = scaler.referenceResolution.x + maxX/2f;
			rect.anchoredPosition = Vector2.zero.ReplaceX(x);

			StartCoroutine(MoveInAndEnableButtonsAfterwards());
		}

		private IEnumerator MoveInAndEnableButtonsAfterwards()
		{
			yield return animation.PlayAnimationRoutine();
			// Enables every button in the list, including any left without a task.
			for (var i = 0; i < _taskButtons.Count; i++)
			{
				_taskButtons[i].enabled = true;
			}
		}
	}
}
