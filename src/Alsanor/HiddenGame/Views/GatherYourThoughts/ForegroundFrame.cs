/*
 * Shows a clue in a foreground frame that slides in from the right edge and can slide out again,
 * each time through its animation clips.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.HiddenGame.Views.GatherYourThoughts {
	[RequireComponent(typeof(RectTransform))]
	public class ForegroundFrame : MonoBehaviour {
		public RectTransform rectTransform;
		public Image imageClue;
		public Text text;
		[SerializeField]
		private AnimationClip _moveToCenter;
		[SerializeField]
		private AnimationClip _moveOut;

		private CanvasScaler _canvasScaler;

		private void Awake()
		{
			// Cached once here because Show needs the reference width of the parent canvas.
			_canvasScaler = GetComponentInParent<CanvasScaler>();
		}

		public Coroutine Show(Sprite clue, string label)
		{
			gameObject.SetActive(true);
			imageClue.sprite = clue;
			text.text = label;

			// Half of the reference width plus the label width; for example, 1920 and 400 give an
			// x of 1160, which puts the frame off-screen to the right before the move-to-center
			// clip plays.
			float width = (_canvasScaler.referenceResolution.x + text.rectTransform.rect.width) / 2;
			rectTransform.anchoredPosition = new Vector2(width, rectTransform.anchoredPosition.y);
			// The returned Coroutine lets callers yield until the clip has finished.
			return StartCoroutine(animation.PlayAnimationRoutine(_moveToCenter));
		}

		public Coroutine MoveOut()
		{
			return StartCoroutine(animation.PlayAnimationRoutine(_moveOut));
		}
	}
}
