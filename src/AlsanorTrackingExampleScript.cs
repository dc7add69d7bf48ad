using UnityEngine;
using System.Collections.Generic;
using Alsanor.Tracking;
using Alsanor.Tracking.Parameters;

// Example script showing how to invoke the tracking events and how to
// pass common meta information with each tracking event

public class AlsanorTrackingExampleScript : MonoBehaviour
{
	private bool wasRoundTrackingTested = false;
	private object _importantData = null;
	
	void Awake()
	{
		// Initialize tracking framework with target url
	    Tracking.Init(@"test.tracking.example/w");
	    
		// The parameter provider will be called every time a tracking event
		// is created such that it can add meta information to it
		Tracking.AddParameterProvider(new StandardParameters());
		
		// Handle session start and end. The main game logic should only become available
		// after the session is started and enabled
		Tracking.onSessionStart = OnSessionStart;
		// The session start handler returns false until _importantData is set, which holds back
		// the session start.
		Tracking.onSessionEnd = OnSessionEnd;
	}
	
	void Start()
	{
		// initialize tracking service and start to send tracking events
		// this call synchronizes all events with the tracking service and performs
		// the first launch event. This function must be called before any
		// tracking events are sent.
		Tracking.roundTracker.StartLifecycle(Tracking.persistentDataPath);
	}

	void Update()
	{
		// Simulate important information might not yet be available
		if (_importantData == null)
		{
			_importantData = new object();
		}
		// example of a round track that starts in start and ends in exit of the game
		if (!wasRoundTrackingTested)
		{
			Tracking.roundTracker.TrackStartOfRound(1, "levelName", null);
			// Sleeps on the main thread for 2.5 s to simulate round length, freezing that frame.
			System.Threading.Thread.Sleep(2500);
			Tracking.roundTracker.TrackEndOfRound(1, "levelName", 100, RoundTracker.RoundOutcome.RoundLost, null);
			// The flag makes this run once only, despite Update being called every frame.
			wasRoundTrackingTested = true;
		}
	}
	
	void OnGUI()
	{
		if (GUI.Button(new Rect(100,100,100,100), "Tracking ON"))
			Tracking.sessionTrackerState = SessionTracker.TrackingStateId.TrackingOn;
		if (GUI.Button(new Rect(100,250,100,100), "Tracking OFF"))
			Tracking.sessionTrackerState = SessionTracker.TrackingStateId.TrackingOff;
	}
	
	bool OnSessionStart(Dictionary<string, object> data)
	{
		if (_importantData == null)
		{
			// Returning false declines the session start for now.
			return false;
		}
		// add parameter to session start event
		data["my_session_start_parameter"] = "my_value_1";
		return true;
	}
	
	bool OnSessionEnd(Dictionary<string, object> data)
	{
		// add parameter to session end event
		data["my_session_end_parameter"] = "my_value_2";
		return true;
	}
	
	class StandardParameters : IParameterProvider
	{
		public void AddParameters(Dictionary<string, object> data) {
			// Added to every tracking event as it is created.
			data["myKey"] = "myValue";
		}
	}
}
