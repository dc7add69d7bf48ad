/*
 * Holds build metadata and the analytics ID, loaded by deserializing the AndroidVersion text
 * resource with LitJson. SaveToResources is a no-op.
 */
using UnityEngine;

using LitJson;

namespace Alsanor.HiddenGame.Android
{
	public class AndroidVersion
	{
		[JsonIgnore( JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing )]
		public const string VERSION_FILE_NAME = "AndroidVersion";

		public string bundleIdentifier;
		public string bundleVersion;
		public int versionCode;
		public AndroidEnvironment environment = new AndroidEnvironment();

		public class AndroidEnvironment
		{
			public string googleAnalyticsId;
		}

		public static AndroidVersion LoadFromResources()
		{
			TextAsset fileStorage = Resources.Load<TextAsset>( VERSION_FILE_NAME );
			// A missing resource still yields an object: its strings are null, versionCode is 0,
			// and environment is an empty AndroidEnvironment, so callers can dereference
			// environment safely.
			if( fileStorage == null )
			{
				AlsanorDebug.LogError( "AndroidVersion.json not found." );
				return new AndroidVersion();
			}

			return JsonMapper.ToObject<AndroidVersion>( fileStorage.text );
		}

		public void SaveToResources()
		{
			// Do nothing on Android. The file can be only pulled from the Assets directory.
		}

	}
}
