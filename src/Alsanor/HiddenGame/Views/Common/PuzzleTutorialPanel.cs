/*
 * Tutorial overlay that dispatches ScreenTappedSignal whenever the Fire1 button is pressed while
 * taps are enabled. Setting TapEnabled also shows or hides the tap-to-play text.
 */
namespace Alsanor.HiddenGame.Views.Common
{
	using UnityEngine;
	using UnityEngine.UI;

	using strange.extensions.signal.impl;

	public class PuzzleTutorialPanel : MonoBehaviour
	{
		public Signal ScreenTappedSignal = new Signal();

		[SerializeField] private Text				_textTapToPlay;
		private Animation							_tutorialAnimation;
		private bool								_tapEnabled = true;

		public Animation TutorialAnimation
		{
			get
			{
				// Looked up once, including inactive children, and then cached. Taking element 0
				// requires at least one Animation below this object.
				if(_tutorialAnimation == null)
				{
					_tutorialAnimation = GetComponentsInChildren<Animation>(true)[0];
				}
				return _tutorialAnimation;
			}
		}

		public bool TapEnabled
		{
			get
			{
				return _tapEnabled;
			}
			set
			{
				_tapEnabled = value;
				_textTapToPlay.gameObject.SetActive(value);
			}
		}

		private void Update()
		{
			if(TapEnabled && Input.GetButtonDown ("Fire1") == true)
			{
					ScreenTappedSignal.Dispatch();
			}
		}
	}
}
