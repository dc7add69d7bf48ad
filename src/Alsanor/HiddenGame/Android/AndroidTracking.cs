/*
 * Reads Android identifiers through the Java bridge. It fetches the secure-settings android_id
 * once and caches it, reads a referrer string from a bundled receiver class, and holds a plain
 * PlusId value set from elsewhere.
 */
using UnityEngine;

namespace Alsanor.HiddenGame.Android
{
	public static class AndroidTracking
	{
		static private string _androidId = null;
		static public string AndroidId
		{
			get
			{
				if( _androidId == null )
					_androidId = RetrieveAndroidId();

				return _androidId;
			}
		}

		static private string RetrieveAndroidId()
		{
			string androidId = null;
			AndroidJavaClass actUnityPlayer = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" );
			AndroidJavaObject oCurrentActivity = actUnityPlayer.GetStatic<AndroidJavaObject>( "currentActivity" );
			AndroidJavaObject contentResolver = oCurrentActivity.Call<AndroidJavaObject>( "getContentResolver" );
			AndroidJavaClass secure = new AndroidJavaClass( "android.provider.Settings$Secure" );
			androidId = secure.CallStatic<string>( "getString", contentResolver, "android_id" );

			// A null from Java becomes empty so that the cache check above treats it as fetched
			// and never queries again.
			if( androidId == null )
				androidId = string.Empty;

			return androidId;
		}

		static public string GetPlayStoreReferrer()
		{
			string referrerString = string.Empty;
			using (var receiverClass = new AndroidJavaClass("com.alsanor.agentalice.referrer.ReferralReceiver"))
			{
				if (receiverClass != null)
				{
					referrerString = receiverClass.CallStatic<string>("GetReferrerString");
				}
				else
				{
					AlsanorDebug.LogWarning("Could not get ReferralReceiver class");
				}
			}
			return referrerString;
		}

	    /// <summary>
	    /// Stays empty until a caller sets PlusId. Nothing here fills it.
	    /// </summary>
	    static string _plusId = string.Empty;

	    public static string PlusId
	    {
	        get { return AndroidTracking._plusId; }
	        set { AndroidTracking._plusId = value; }
	    }
	}
}
