using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Alsanor.HiddenGame.Views.Common
{
	/// <summary>
	/// Base of the game's views: reports screen taps, horizontal swipes and app pause changes
	/// through signals.
	/// </summary>
	public class BaseView : View, IBaseView
	{
		/// <summary>
		/// A release counts as a swipe once it is this share of the screen width away from the press.
		/// </summary>
		private const float SWIPE_MIN_SCREEN_FRACTION = 0.1f;

		/// <summary>
		/// Dispatched on a "Fire1" press while taps are enabled.
		/// </summary>
		public Signal ScreenTappedSignal = new Signal();

		/// <summary>
		/// Dispatched when that press is released.
		/// </summary>
		public Signal ScreenTapEndedSignal = new Signal();

		/// <summary>
		/// Dispatched with 1 for a swipe to the left (next) and -1 for a swipe to the right
		/// (previous), while swipes are enabled.
		/// </summary>
		public Signal<int> ScreenSwipedSignal = new Signal<int>();

		public Signal<bool> AppPauseStatusChangedSignal = new Signal<bool>();

		private bool _tapEnabled = true;
		private bool _pressed;
		private Vector2 _pressPosition;

		public bool TapEnabled
		{
			get { return _tapEnabled; }
			set { _tapEnabled = value; }
		}

		public bool SwipeEnabled { get; set; }

		public virtual void Init()
		{
		}

		protected virtual void Update()
		{
			if (Input.GetButtonDown("Fire1"))
			{
				_pressed = true;
				_pressPosition = Input.mousePosition;

				if (TapEnabled)
				{
					ScreenTappedSignal.Dispatch();
				}
			}

			// Only a release whose press this view saw ends a tap, so a press that began before the
			// view existed is ignored.
			if (_pressed && Input.GetButtonUp("Fire1"))
			{
				_pressed = false;

				if (TapEnabled)
				{
					ScreenTapEndedSignal.Dispatch();
				}

				if (SwipeEnabled)
				{
					DetectSwipe(Input.mousePosition);
				}
			}
		}

		private void DetectSwipe(Vector2 releasePosition)
		{
			var delta = releasePosition - _pressPosition;

			// Mostly horizontal moves only; for example, on a 1080 wide screen at least 108 pixels.
			if (Mathf.Abs(delta.x) >= Screen.width * SWIPE_MIN_SCREEN_FRACTION && Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
			{
				ScreenSwipedSignal.Dispatch(delta.x < 0 ? 1 : -1);
			}
		}

		protected virtual void OnApplicationPause(bool pauseStatus)
		{
			AppPauseStatusChangedSignal.Dispatch(pauseStatus);
		}

		/// <summary>
		/// New empty object under the given parent, at its origin and on its layer.
		/// </summary>
		protected GameObject CreateEmptyChildGameObject(Transform parent)
		{
			var child = new GameObject();
			child.transform.SetParent(parent, false);
			child.transform.localPosition = Vector3.zero;
			child.transform.localScale = Vector3.one;
			child.layer = parent.gameObject.layer;
			return child;
		}
	}
}
