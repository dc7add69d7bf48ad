using System;

namespace Alsanor.HiddenGame.Constants
{
	/// <summary>
	/// Build flags, ids and keys of the back end. Secrets are not part of the sources and stay
	/// placeholders.
	/// </summary>
	public static class SbsConstants
	{
		#region build flags

		public const bool PRODUCTION_BUILD = true;
		public const bool STAGING_BUILD = false;
		public const bool CI_BUILD = false;

		/// <summary>
		/// Lets the editor take the Android code paths.
		/// </summary>
		public const bool EMULATE_ANDROID = true;

		#endregion

		#region ids and keys

		public const string SBS_ENVIRONMENT_ID = "SBS_ENVIRONMENT_ID_PLACEHOLDER";
		/// <summary>
		/// HIDDEN_CONFIG_PUBLIC_KEY names the key of a server stand-in's config signature.
		/// </summary>
		public static readonly string SBS_CONFIG_PUBLIC_KEY = Environment.GetEnvironmentVariable("HIDDEN_CONFIG_PUBLIC_KEY") ?? "SBS_CONFIG_PUBLIC_KEY_PLACEHOLDER";
		public const string GOOGLE_STORE_PUBLIC_KEY = "GOOGLE_STORE_PUBLIC_KEY_PLACEHOLDER";
		public const string FB_ID = "FB_ID_PLACEHOLDER";

		#endregion

		public const string UPDATE_URL = "market://details?id=" + Android.BuildConstants.ALSANOR_BUNDLE_IDENTIFIER;

		/// <summary>
		/// When set (e.g. "http://127.0.0.1:5080"), every server the game talks to is reached there
		/// instead of under the server names the code carries.
		/// </summary>
		public static readonly string HIDDEN_SERVER = Environment.GetEnvironmentVariable("HIDDEN_SERVER");

		/// <summary>
		/// The url with its scheme and host replaced by HIDDEN_SERVER, when that is set.
		/// </summary>
		public static string Server(string url)
		{
			if (HIDDEN_SERVER == null)
			{
				return url;
			}
			int host = url.IndexOf("://", StringComparison.Ordinal);
			int path = url.IndexOf('/', host < 0 ? 0 : host + 3);
			return HIDDEN_SERVER.TrimEnd('/') + (path < 0 ? string.Empty : url.Substring(path));
		}
	}
}
