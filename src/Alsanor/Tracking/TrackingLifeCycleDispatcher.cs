using UnityEngine;

namespace Alsanor.Tracking
{
	/// <summary>
	/// Passes the engine's lifecycle to the tracking library's receivers; quitting counts as a pause, so the session
	/// ends and the queue is written.
	/// </summary>
	public class TrackingLifeCycleDispatcher : MonoBehaviour
	{
		private void Awake()
		{
			foreach (ILifeCycleReceiver receiver in Tracking.lifeCycleReceivers)
			{
				receiver.Awake();
			}
		}

		private void Start()
		{
			foreach (ILifeCycleReceiver receiver in Tracking.lifeCycleReceivers)
			{
				receiver.Start();
			}
		}

		private void Update()
		{
			foreach (ILifeCycleReceiver receiver in Tracking.lifeCycleReceivers)
			{
				receiver.Update(UnityEngine.Time.deltaTime);
			}
		}

		private void OnApplicationPause(bool paused)
		{
			foreach (ILifeCycleReceiver receiver in Tracking.lifeCycleReceivers)
			{
				receiver.OnApplicationPause(paused);
			}
		}

		private void OnApplicationQuit()
		{
			OnApplicationPause(true);
		}
	}
}
