using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Alsanor.HiddenGame.Util {
	public static class FileUtility {

		public static string Combine(params string[] paths) {
			return paths.Aggregate(Path.Combine);
		}

		/// <summary>
		/// Files matching any of the patterns (all files without one), each listed once; an
		/// absent directory has none.
		/// </summary>
		public static List<string> GetAllFiles(string directory, bool recursive, params string[] searchPatterns) {
			if (!Directory.Exists(directory)) {
				return new List<string>();
			}
			var option = recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
			var patterns = searchPatterns == null || searchPatterns.Length == 0 ? new[] { "*" } : searchPatterns;
			return patterns.SelectMany(pattern => Directory.GetFiles(directory, pattern, option)).Distinct().ToList();
		}

		public static void DeleteDirectoryIfExists(string directory, bool recursive) {
			if (Directory.Exists(directory)) {
				Directory.Delete(directory, recursive);
			}
		}

		/// <summary>
		/// Leaves an empty directory, deleting whatever was there before.
		/// </summary>
		public static void ReCreateDir(string directory) {
			DeleteDirectoryIfExists(directory, true);
			Directory.CreateDirectory(directory);
		}
	}
}
