using System;
using System.Collections;
using UnityEngine;

using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Views.Common;


namespace Alsanor.HiddenGame.Views.Puzzle.Timing{
	/// <summary>
	/// Holds the start and final image groups for one target and the point the crosshair moves to.
	/// </summary>
	public class TimingPuzzleTargetView : BaseView{

		public CanvasGroup StartImagesContainer;
		public CanvasGroup FinalImagesContainer;

		public Vector2 CrosshairTarget;

		/// <summary>
		/// Hides the start images, shows the final ones after the delay, then calls onDone.
		/// </summary>
		public void Complete(float delay, Action onDone){
			StartCoroutine(CompleteRoutine(delay, onDone));
		}

		private IEnumerator CompleteRoutine(float delay, Action onDone){
			StartImagesContainer.gameObject.SetActive(false);
			if (delay > 0f) {
				yield return new WaitForSeconds(delay);
			}
			FinalImagesContainer.gameObject.SetActive(true);
			if (onDone != null) {
				onDone();
			}
		}
	}
}
