using System.Globalization;
using Alsanor.HiddenGame.Android;

namespace Alsanor.HiddenGame.Util.Versioning {
	/// <summary>
	/// App version "major.minor.patch". The fields are what the force_update config holds, e.g.
	/// {"major":1,"minor":2,"patch":0}.
	/// </summary>
	public class Version {

		public int major;
		public int minor;
		public int patch;

		private static Version _appVersion;

		public Version() {
		}

		public Version(int major, int minor, int patch) {
			this.major = major;
			this.minor = minor;
			this.patch = patch;
		}

		/// <summary>
		/// Orders versions as one number, e.g. 1.2.3 gives 10203; minor and patch stay below 100.
		/// </summary>
		public int VersionAsNumber {
			get { return major * 10000 + minor * 100 + patch; }
		}

		/// <summary>
		/// The installed app's version: the bundle version of the AndroidVersion resource, read once.
		/// </summary>
		public static Version Load() {
			if (_appVersion == null) {
				_appVersion = GetVersionFromString(AndroidVersion.LoadFromResources().bundleVersion);
			}
			return _appVersion;
		}

		/// <summary>
		/// Reads "1", "1.2" or "1.2.3"; missing or unreadable parts count as 0, so null gives 0.0.0.
		/// </summary>
		public static Version GetVersionFromString(string version) {
			var parts = (version ?? string.Empty).Trim().Split('.');
			return new Version(GetPart(parts, 0), GetPart(parts, 1), GetPart(parts, 2));
		}

		private static int GetPart(string[] parts, int index) {
			int value;
			return index < parts.Length && int.TryParse(parts[index], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
		}

		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", major, minor, patch);
		}
	}
}
