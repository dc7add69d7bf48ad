namespace GooglePlayGames {
	/// <summary>
	/// These are compile-time constants, so assemblies that read them keep old values until
	/// rebuilt.
	/// </summary>
	public class PluginVersion {
		/// <summary>
		/// Gets the integer representation of the version.
		/// </summary>
		public const int VersionInt = 2320;
	
		/// <summary>
		/// Gets the string representation of the version in the form MajorVersion.MinorVersion.RevisionVersion.
		/// </summary>
		public const string VersionString = "0.9.10";
	
		/// <summary>
		/// Gets the minimum version of Google Play Services required to run this build of
		/// the GooglePlayGames client.
		/// </summary>
		public const long MinGmsCoreVersionCode = 6111000;
	}
}
