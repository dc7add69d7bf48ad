/*
 * Unity test harness whose OnGUI draws a column of buttons and then a log box on every pass. Each
 * button first clears the stored credentials and all PlayerPrefs. The synchronous button runs the
 * key-value store and config tests inline. The asynchronous button chains them through promise
 * callbacks that start in AuthenticateCallback. keyValueStoreService is assigned by the test
 * methods before they use it, and every result is appended to message, which DisplayLogBox shows.
 */
using UnityEngine;
using System;
using LitJson;
using Alsanor.Services.KeyValueStore;
using Alsanor.Services.ConfigService;

public class SbsTestBehaviour : MonoBehaviour
{
    const string sbsGameId = "YOUR_SBS_GAME_ID";
    const string trackingId = "0";
    private SbsKeyValueStore keyValueStoreService;

    private string message = string.Empty;

    void Start()
    {
    }

    void OnGUI()
    {
        if (ButtonClicked("Test connection (synchronous)"))
        {
            // PlayerPrefs.DeleteAll removes every PlayerPrefs key the app has stored, so each run
            // starts without the values left by a previous click.
            ClearCachedData();
            Alsanor.Services.SBS.Init("YOUR_SBS_TEST_GAME_ID");
            Alsanor.Services.ErrorAnalytics.ErrorAnalytics.Init("wtf-LeGameTrackingId", 75);

            // dirty authentication in the main thread so the functions can be tested. I know :)
            try
            {
                // A failed authentication is logged and the handler returns, so the store and
                // config tests never run after a failed Authenticate.
                Alsanor.Services.SBS.Authentication.Authenticate(5);
            }
            catch(Exception exc)
            {
                LogMessage( "Failed to authenticate with exception: " + exc );
                return;
            }

            LogMessage("associated sbs id");

            TestKeyValueStore();
            TestConfigService();
        }

        if( ButtonClicked( "Test connection (asynchronous)" ) )
        {
            ClearCachedData();

            Alsanor.Services.SBS.Init("YOUR_SBS_TEST_GAME_ID");
            Alsanor.Services.ErrorAnalytics.ErrorAnalytics.Init("wtf-LeGameTrackingId", 75);

            Promises.Promise<bool> authPromise = Alsanor.Services.SBS.Authentication.AuthenticateAsync(60);
            // OnFulfilled is adapted to pass null, while OnFailed hands the exception straight to
            // AuthenticateCallback.
            authPromise.OnFulfilled += result => AuthenticateCallback(null);
            authPromise.OnFailed += AuthenticateCallback;

            LogMessage( "Authenticating ..." );
        }

        if( ButtonClicked( "Test ETags" ) )
        {
            ClearCachedData();

			// This block initialises the config service with the same string literal as
			// TestConfigService and fetches without calling Authenticate; the outcome of
			// FetchAsync is only logged.
			Alsanor.Services.SBS.GetConfigService(null).Init(	"MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAttUk4xh" +
												"it5oGKlU42XJ2xJ9DoYrNkKwSG2GZmhiY7ecDwMHGCvIDCHmy" +
												"1aWG25iEhaS0EQesProxlRDi69r+qePO2s9pbY/cABgF2Yw9" +
												"XcUXPE+Ua/vCdUsJ2O16if+Ifw1btzqEcmrjfJ/1HCx2hi7I" +
												"RwZElMOBtHy5XrnpMPFrOOtJVhyu88addurOWYrRxX7Q7ZVQ" +
												"RsxplHfp37MLIaQWHh4MNqCdXVb/oun/0wNQon8xTozzsP0R" +
												"BJgMt2GnDnjApajCf6KZhUI8upnqLO9cEgw6H8YgCgwJPTO+" +
												"yeZyKyi1uyr/A5XthzwlW1NhwFTB6WiJwR0/SUOQ92mJVwID" +
												"AQAB");

			Promises.Promise<SbsConfigLoader.FetchResult> fetchPromise = Alsanor.Services.SBS.GetConfigService(null).FetchAsync(null);
			fetchPromise.OnFulfilled += result => LogMessage( "Fetched config");
			fetchPromise.OnFailed += result => LogMessage( "Failed to Fetch config" );
    	}

        if( ButtonClicked( "Test Section Configs" ) )
        {
            ClearCachedData();
            Alsanor.Services.SBS.Authentication.Authenticate(60);
		}

        if( ButtonClicked( "Test Section Configs Async" ) )
        {
            ClearCachedData();
            Alsanor.Services.SBS.Authentication.Authenticate(60);
    	}

		// The log box is drawn after the buttons on every OnGUI pass, so it stays visible whatever
		// was clicked.
		DisplayLogBox();
	}

	void ClearCachedData()
	{
		Alsanor.Services.SBS.ClearCredentials();
		PlayerPrefs.DeleteAll();
	}

    void AuthenticateCallback( Exception exception )
    {
		// A null exception means the promise was fulfilled; in either case the async key-value
		// test starts next.
		LogMessage( "Authentification success?  " + (exception == null ? "true" : "false") );
        
        TestKeyValueStoreAsync();
    }

    private void TestKeyValueStore()
    {
        LogMessage("associated sbs id");

        try
        {
            // A fresh GUID suffix gives each run a different fake id.
            Alsanor.Services.SBS.Facebook.AssociateWithFacebookId("fake_fb_id" + Guid.NewGuid());
        }
        catch (Exception)
        {
            LogMessage("failed to associate facebook id");
            return;
        }
        LogMessage("associated facebook id");

        Person person = new Person();
        person.Name = "Tester";
        person.Age = 32;
        // The false argument serialises without type info, the same form the LitJson test expects
        // for its untyped output; here it yields Name Tester and Age 32.
        string bucketData = Alsanor.Services.Core.Data.Json.Serialize(person, false);

        this.keyValueStoreService = Alsanor.Services.SBS.KeyValueStore;
        // ConcurrentMergeHandler is passed to WriteToBucket; if it is invoked, it resolves in
        // favour of the local data.
        keyValueStoreService.WriteToBucket("person", bucketData, 1, new SbsMergeHandler(this.ConflictMergeHandler));
        LogMessage("wrote to bucket");

        Alsanor.Services.SBS.ResetEtags();
        Alsanor.Services.Core.Data.ISbsData db = keyValueStoreService.ReadFromBucket("person", null);
        Person person2 = Alsanor.Services.Core.Data.Json.Deserialize<Person>(db.Data, false);
        LogMessage(string.Format("returned data from bucket. [Person: Name {0}, Age {1}] ", person2.Name, person2.Age));

        // Writing the same bucket again after the read is the step the next log line labels as the
        // merge-handler case; whether ConflictMergeHandler actually ran shows up as its own
        // "Executed merge handler" line.
        keyValueStoreService.WriteToBucket("person", bucketData, 1, new SbsMergeHandler(this.ConflictMergeHandler));
        LogMessage("wrote to bucket with conflict merge handler");
    }

    private void TestKeyValueStoreAsync()
    {
        LogMessage("associated sbs id");

        Person person = new Person();
        person.Name = "Tester";
        person.Age = 32;
        string bucketData =	Alsanor.Services.Core.Data.Json.Serialize(person, false);

        this.keyValueStoreService = Alsanor.Services.SBS.KeyValueStore;

        // Each step starts inside the previous promise's OnFulfilled handler, so the write, read
        // and rewrite run strictly in sequence, and a failure at any step logs a message and ends
        // the chain.
        Promises.Promise<bool> writePromise = this.keyValueStoreService.WriteToBucketAsync("person", bucketData, 1, new SbsMergeHandler(this.ConflictMergeHandler));
        writePromise.OnFulfilled += writeResult =>
        {
            Alsanor.Services.SBS.ResetEtags();
            Promises.Promise<Alsanor.Services.Core.Data.ISbsData> readPromise = this.keyValueStoreService.ReadFromBucketAsync("person", null);
            readPromise.OnFulfilled += result =>
            {
                // Deserialising with false expects JSON without type info, which matches how
                // bucketData was serialised.
                Person person2 = Alsanor.Services.Core.Data.Json.Deserialize<Person>(result.Data, false);

                LogMessage(string.Format("returned data from bucket. [Person: Name {0}, Age {1}] ", person2.Name, person2.Age));

                Promises.Promise<bool> rewritePromise = this.keyValueStoreService.WriteToBucketAsync("person", bucketData, 1, new SbsMergeHandler(this.ConflictMergeHandler));
                rewritePromise.OnFulfilled += rewriteResult =>
                {
                    LogMessage("wrote to bucket with conflict merge handler");
                    LogMessage("All successful!!");
                };
                rewritePromise.OnFailed += error => LogMessage("Failed to write to bucket again with error: " + error);
            };
            readPromise.OnFailed += error => LogMessage(string.Format("Failed returning data from bucket with Exception {0}", error));
        };
        writePromise.OnFailed += error => LogMessage("Failed Writing async");
    }

    private void TestConfigService()
    {
		Alsanor.Services.SBS.GetConfigService(null).Init(	"MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAttUk4xh" +
											"it5oGKlU42XJ2xJ9DoYrNkKwSG2GZmhiY7ecDwMHGCvIDCHmy" +
											"1aWG25iEhaS0EQesProxlRDi69r+qePO2s9pbY/cABgF2Yw9" +
											"XcUXPE+Ua/vCdUsJ2O16if+Ifw1btzqEcmrjfJ/1HCx2hi7I" +
											"RwZElMOBtHy5XrnpMPFrOOtJVhyu88addurOWYrRxX7Q7ZVQ" +
											"RsxplHfp37MLIaQWHh4MNqCdXVb/oun/0wNQon8xTozzsP0R" +
											"BJgMt2GnDnjApajCf6KZhUI8upnqLO9cEgw6H8YgCgwJPTO+" +
											"yeZyKyi1uyr/A5XthzwlW1NhwFTB6WiJwR0/SUOQ92mJVwID" +
											"AQAB");

		// No parameters
		SbsConfigLoader.FetchResult result = Alsanor.Services.SBS.GetConfigService(null).Fetch(null);
		// Any result other than Success is logged as a failure.
		if( result == SbsConfigLoader.FetchResult.Success )
		{
			LogMessage( "Fetched config");
		}
		else
		{
			LogMessage( "Failed to Fetch config" );
		}
    }

    private Alsanor.Services.Core.Data.ISbsData ConflictMergeHandler(Alsanor.Services.Core.Data.ISbsData myData, Alsanor.Services.Core.Data.ISbsData serverData)
    {
        LogMessage("Executed merge handler");
        // Returning myData means the local data wins over serverData whenever this handler runs.
        return myData;
    }

    bool ButtonClicked(string text)
    {
        GUILayout.BeginHorizontal();
        // Each button sits in its own horizontal group, so the buttons stack vertically; the block
        // for a button runs only in the pass where GUILayout.Button reports the click.
        bool result = GUILayout.Button(text);
        GUILayout.EndHorizontal();
        return result;
    }
    
	private void DisplayLogBox()
	{
		// The box starts 100 pixels down and fills the rest of the screen; on a screen 720 pixels
		// high it is 620 pixels tall.
		GUI.Box(new Rect(0, 100, Screen.width, Screen.height - 100), message);
	}

	private void LogMessage( string theLog )
	{
		// message only grows, so the box shows every line logged since the behaviour started.
		message += theLog + "\n";
		Debug.Log( theLog );
	}
}
