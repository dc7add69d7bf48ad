/*
 * Plays the deduction sequence on screen. Each frame of the task is shown large in the foreground,
 * then pinned to a background slot once the screen is tapped, with a drawn line to the slot before
 * it. After the frames, the pinned slots animate one by one and the question note appears.
 * Clicking the note opens the task choice; the chosen task's conclusion is shown, then pinned to
 * the last slot, and the complete button appears. Update refreshes a tap flag every frame, and the
 * coroutines poll it to move on, while selection and completion leave through the two public
 * signals.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Views;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using System.Collections.Generic;
using System.Linq;

namespace Alsanor.HiddenGame.Views.GatherYourThoughts
{
	public class GatherYourThoughtsView : View
	{
		[SerializeField] private BackgroundFrame[] _backgroundFrames;
		[SerializeField] private ForegroundFrame _foregroundFrame;
		[SerializeField] private TaskSelectionView _taskSelectionView;
		[SerializeField] private CanvasScaler _canvasScaler;

		[SerializeField] private RectTransform _darkBackgroundLayer;
		[SerializeField] private RectTransform _questionNote;

		[SerializeField] private GameObject _prefabConnection;
		[SerializeField] private Transform _connectionsRoot;

		[SerializeField] private Button _completeButton;
		[SerializeField] private AnimationClip _buttonDisappearAnimation;

		/// <summary>
		/// True only during the frame in which Fire1 went down, because Update overwrites it every
		/// frame; every waiting loop below polls it.
		/// </summary>
		private bool _screenGotTapped;
		/// <summary>
		/// Holds ShowFramesRoutine until the question note is clicked.
		/// </summary>
		private bool _waitForAction;

		public Signal<ITask> TaskSelectedSignal = new Signal<ITask>();
		public Signal CompleteSignal = new Signal();

		protected override void Awake()
		{
			base.Awake();
			_taskSelectionView.gameObject.SetActive(false);

			foreach (var frame in _backgroundFrames)
			{
				// Local copy so each click lambda keeps its own frame.
				var frameTmp = frame;
				// Empties every background slot at start; ShowFramesRoutine fills them as frames
				// are revealed.
				frameTmp.Show(null, string.Empty);
				frameTmp.button.onClick.AddListener(() =>
				{
					AlsanorDebug.Trace(frameTmp.text);
					StartCoroutine(ShowForegroundFrame(frameTmp.imageClue.sprite, frameTmp.text));
				});
			}

			_foregroundFrame.gameObject.SetActive(false);
			_questionNote.gameObject.SetActive(false);
			_darkBackgroundLayer.gameObject.SetActive(true);
			_completeButton.gameObject.SetActive(false);
			_completeButton.onClick.AddListener(HandleCompleteButtonClicked);
		}

		private void Update()
		{
			_screenGotTapped = Input.GetButtonDown("Fire1");
		}

		public void ShowFrames(GatherYourThoughtsTask task, IEnumerable<ITask> followupTasks)
		{
			StartCoroutine(ShowFramesRoutine(task, followupTasks));
		}

		private void HandleCompleteButtonClicked()
		{
			_completeButton.onClick.RemoveListener(HandleCompleteButtonClicked);
			CompleteSignal.Dispatch();
			StartCoroutine(ButtonDisappearCoroutine());
		}

		private IEnumerator ButtonDisappearCoroutine()
		{
			// Disabling the button stops further clicks while its disappear animation plays; the
			// object is deactivated only once the animation no longer reports playing.
			_completeButton.enabled = false;
			_completeButton.animation.Blend(_buttonDisappearAnimation.name, 1f, 0);

			while (_completeButton.animation.IsPlaying(_buttonDisappearAnimation.name))
			{
				yield return null;
			}

			_completeButton.gameObject.SetActive(false);
		}

		private void HandleQuestionNoteClicked()
		{
			_waitForAction = false;
			_questionNote.GetComponent<Button>().onClick.RemoveListener(HandleQuestionNoteClicked);
		}

		private IEnumerator ShowFramesRoutine(GatherYourThoughtsTask task, IEnumerable<ITask> followupTasks)
		{
			ITask selectedTask = null;

			yield return ToggleDarkLayer(true);

			int backgroundFramesIndex;

			// The last background slot is kept for the chosen task's conclusion, so at most Length
			// - 1 frames are shown: with 5 slots and 7 frames only frames 0 to 3 appear. After the
			// loop the index equals the number of frames shown.
			for (backgroundFramesIndex = 0; backgroundFramesIndex < task.Frames.Count && backgroundFramesIndex < _backgroundFrames.Length - 1; backgroundFramesIndex++)
			{
				var frameSprite = task.GetFrameSprite(backgroundFramesIndex);
				var frameLocaKey = task.GetFrameLocaKey(backgroundFramesIndex);
				var frameText = Localization.GetText(frameLocaKey);

				yield return _foregroundFrame.Show(frameSprite, frameText);
			
				while (!_screenGotTapped)
				{
					yield return null;
				}

				yield return _foregroundFrame.MoveOut();
				_backgroundFrames[backgroundFramesIndex].Show(frameSprite, frameText);

				// The first frame has no earlier slot to connect to.
				if (backgroundFramesIndex > 0)
				{
					AddConnection(backgroundFramesIndex-1, backgroundFramesIndex);
				}
			}

			yield return ToggleDarkLayer(false);

			yield return StartCoroutine(HighlightBackgroundFrames());

			_waitForAction = true;

			_questionNote.GetComponent<Button>().onClick.AddListener(HandleQuestionNoteClicked);
			// Only slots filled by the loop are active; enabling their buttons lets the player
			// reopen a frame in the foreground through ShowForegroundFrame.
			IEnumerable<BackgroundFrame> activeBackgroundFrames = _backgroundFrames.Where(bf => bf.gameObject.activeSelf);
			foreach (BackgroundFrame frame in activeBackgroundFrames)
			{
				frame.button.enabled = true;
			}

			while (_waitForAction)
			{
				yield return null;
			}

			yield return ToggleDarkLayer(true);

			// The callback assigns selectedTask, which ends the polling loop below.
			_taskSelectionView.Show(task, followupTasks.ToArray(), t => selectedTask = t);

			while (selectedTask == null)
			{
				yield return null;
			}

			TaskSelectedSignal.Dispatch(selectedTask);

			var selectedTaskSprite = selectedTask.Sprite;
			var selectedTaskText = Localization.GetText(task.GetConclusionLocaKey(selectedTask.Id));
			yield return _foregroundFrame.Show(selectedTaskSprite, selectedTaskText);

			while (!_screenGotTapped)
			{
				yield return null;
			}

			yield return _foregroundFrame.MoveOut();
			yield return ToggleDarkLayer(false);

			_questionNote.gameObject.SetActive(false);

			//-1 because in for-loop it already got incremented (but there is no frame after)
			_backgroundFrames[_backgroundFrames.Length - 1].Show(selectedTaskSprite, selectedTaskText);
			// Links the last revealed frame's slot to the conclusion slot.
			AddConnection(backgroundFramesIndex - 1, _backgroundFrames.Length - 1);

			_completeButton.gameObject.SetActive(true);
		}

		private IEnumerator ShowForegroundFrame(Sprite sprite, string text)
		{
			ToggleDarkLayer(true);
			yield return _foregroundFrame.Show(sprite, text);

			while (!_screenGotTapped)
			{
				yield return null;
			}

			ToggleDarkLayer(false);
			yield return _foregroundFrame.MoveOut();
		}

		/// <summary>
		/// Draws one connecting line: the prefab is placed at the pin of slot from, rotated toward
		/// the pin of slot to, and stretched to their distance plus 25. Example: pins at (0,0) and
		/// (30,40) give a width of 50 + 25 = 75 and a rotation of about 53.13 degrees.
		/// </summary>
		public void AddConnection(int from, int to)
		{
			var pointA = _backgroundFrames[from].pin.anchoredPosition;
			var pointB = _backgroundFrames[to].pin.anchoredPosition;

			var rotation = GetRotation(pointA, pointB);
			var connection = Instantiate(_prefabConnection) as GameObject;
			connection.transform.SetParent(_connectionsRoot, false);

			var rectTransform = connection.GetComponent<RectTransform>();
			rectTransform.anchoredPosition = pointA;
			rectTransform.rotation = Quaternion.AngleAxis(rotation, Vector3.forward);

			var adaptSize = rectTransform.sizeDelta;
			// 25 is Image-Size/2
			adaptSize.x = (pointB - pointA).magnitude + 25;
			rectTransform.sizeDelta = adaptSize;
		}

		private Coroutine ToggleDarkLayer(bool status)
		{
			return StartCoroutine(_darkBackgroundLayer.animation.PlayAnimationRoutine(status));
		}

		/// <summary>
		/// Returns the angle in degrees of the line from pointA to pointB. Asin only covers -90 to
		/// 90, so when B is not to the right of A the angle is mirrored as 180 minus it. Example: A
		/// (0,0), B (10,-10) gives -45; B (-10,0) gives 180; B (0,10) gives 180 - 90 = 90.
		/// </summary>
		private float GetRotation(Vector2 pointA, Vector2 pointB)
		{
			var direction = pointB - pointA;
			var sine = direction.y/direction.magnitude;

			if (pointB.x > pointA.x)
			{
				return Mathf.Rad2Deg * Mathf.Asin(sine);
			}

			return 180 - Mathf.Rad2Deg * Mathf.Asin(sine);
		}

		/// <summary>
		/// Plays each slot's animation in order and waits for it to finish, stopping at the first
		/// inactive slot; the question note is shown only after the last one.
		/// </summary>
		private IEnumerator HighlightBackgroundFrames()
		{
			for (var i = 0; i < _backgroundFrames.Length; i++)
			{
				if (!_backgroundFrames[i].gameObject.activeSelf)
				{
					break;
				}

				_backgroundFrames[i].animation.Play();

				while (_backgroundFrames[i].animation.isPlaying)
				{
					yield return null;
				}
			}

			_questionNote.gameObject.SetActive(true);
		}
	}
}
