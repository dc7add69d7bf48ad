/*
 * Receives Unity-style lifecycle calls, including the frame delta and pause changes.
 */
namespace Alsanor.Tracking
{
	public interface ILifeCycleReceiver
	{
		void Awake ();
		void Start ();
		void Update (float deltaTime);
		void OnApplicationPause (bool paused);
	}
}
