/*
 * Unity behaviour that initialises and authenticates the service layer, then publishes two stories
 * for one fixed id synchronously and publishes the same two again through promises. LogMessage
 * appends each line to message and writes it to the Unity console.
 */
using UnityEngine;
using Alsanor.Services.OpenGraphRelay;

public class SbsOpenGraphRelayTest : MonoBehaviour
{
	private SbsOpenGraphRelay _ogr;

	private string message = string.Empty;

	void Start ()
	{
		string localId = "100000000000001";

		LogMessage( "init sbs & authenticate" );
		Alsanor.Services.SBS.Init( "YOUR_SBS_GAME_ID" );
		Alsanor.Services.SBS.Authentication.Authenticate( 60 );

		LogMessage( "Create OpenGraphRelay Service" );
		_ogr = Alsanor.Services.SBS.OpenGraphRelay;

		LogMessage( "Publish Story" );

		// Synchronous
		LogMessage( _ogr.PublishStoryForFacebookId( localId, "test_api_call", null ) ? "success" : "failed" );
		LogMessage( _ogr.PublishStoryForFacebookId( localId, "test_api_call2", null ) ? "success" : "failed" );

		// Asynchronous 
		LogMessage( "Publish Story Async" );
		
		// The async calls return at once with promises; the handlers attached below log their
		// lines only when each promise is fulfilled or fails.
		Promises.Promise<bool> publishPromise = _ogr.PublishStoryForFacebookIdAsync( localId, "test_api_call", null );
		publishPromise.OnFulfilled += (result) => LogMessage( "Publish Story Async complete." );
		publishPromise.OnFailed += (error) => LogMessage( "Publish Story Async failed: " + error );

		Promises.Promise<bool> publishPromise2 = _ogr.PublishStoryForFacebookIdAsync( localId, "test_api_call2", null );
		publishPromise2.OnFulfilled += (result) => LogMessage( "Publish Story2 Async complete." );
		publishPromise2.OnFailed += (error) => LogMessage( "Publish Story2 Async failed: " + error );
	}

	private void LogMessage( string theLog )
	{
		message += theLog + "\n";
		Debug.Log( theLog );
	}
}
