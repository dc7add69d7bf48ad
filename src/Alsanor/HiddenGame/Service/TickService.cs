/*
 * Raises a per-frame signal and a roughly once-per-second signal from Unity's Update loop; the
 * signals exist only after Awake.
 */
using strange.extensions.signal.impl;
using UnityEngine;

namespace Alsanor.HiddenGame.Service
{
	public class TickService : MonoBehaviour, ITickService
	{
		public Signal<float> FrameUpdateSignal { get; private set; }
		public Signal<float> SecondsUpdateSignal { get; private set; }

		private float _elapsedTime;

		void Awake()
		{
			FrameUpdateSignal = new Signal<float>();
			SecondsUpdateSignal = new Signal<float>();    
		}

		void Update()
		{
			_elapsedTime += Time.deltaTime;

			FrameUpdateSignal.Dispatch(Time.deltaTime);

			// Fires on the first frame past one second with the whole accumulated time, for
			// example 1.2 after frames of 0.4 s; the overshoot is not carried over.
			if (_elapsedTime > 1.0f)
			{
				SecondsUpdateSignal.Dispatch(_elapsedTime);
				_elapsedTime = 0.0f;
			}
		}

	}
}
