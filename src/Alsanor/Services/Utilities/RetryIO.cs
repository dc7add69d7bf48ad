/*
 * Wraps System.IO file and directory calls so that each is tried up to five times before its
 * exception reaches the caller. Every public method passes its call to one of three private
 * runners, chosen by argument count and by whether a result is returned. Extra arguments are
 * sometimes bound in a lambda first. A runner sleeps between failed attempts. After the last
 * failure it logs the method, the path and the exception details through Log.Error, then rethrows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Alsanor.Services.ErrorAnalytics;
using Object = System.Object;

namespace Alsanor.Services.Utilities {
	/// <summary>
	/// This serves as wrapper around File IO operations that retries the operation if it fails. It adds a small tolerance to the IO operations
	/// </summary>
	public static class RetryIO {

		// Parameters
		private const int MAX_ATTEMPTS = 5;
		/// <summary>
		/// Waits grow linearly with the attempt index. After failures one to four, the runner
		/// sleeps 0, 20, 40 and 60 ms, 120 ms in all, before the fifth and final attempt.
		/// </summary>
		private const int BASE_WAIT_PERIOD_MS = 20;

		public static bool FileExists(string fileToCheck) {
			return RunIOMethodWithReturn(File.Exists, fileToCheck);
		}

		public static bool DirectoryExists(string dirToCheck) {
			return RunIOMethodWithReturn(Directory.Exists, dirToCheck);
		}

		public static FileStream CreateFile(string fileToCreate) {
			return RunIOMethodWithReturn(File.Create, fileToCreate);
		}

		public static DirectoryInfo CreateDirectory(string dir) {
			return RunIOMethodWithReturn(Directory.CreateDirectory, dir);
		}

		public static void DeleteFile(string fileToDelete) {
			RunIOMethod(File.Delete, fileToDelete);
		}

		public static void DeleteDirectory(string dir, Boolean recursive) {
			RunIOMethod(Directory.Delete, dir, recursive);
		}

		public static string[] GetFiles(string dir) {
			return RunIOMethodWithReturn(Directory.GetFiles, dir);
		}

		public static string[] GetFiles(string dir, string searchPattern) {
			// The lambda captures searchPattern, so only the directory goes through the
			// one-argument runner, and only it is logged as the file.
			return RunIOMethodWithReturn((string d) => Directory.GetFiles(d, searchPattern), dir);
		}

		public static string[] GetFiles(string dir, string searchPattern, SearchOption searchOption) {
			return RunIOMethodWithReturn((string d) => Directory.GetFiles(d, searchPattern, searchOption), dir);
		}

		public static string[] GetDirectories(string dir) {
			return RunIOMethodWithReturn(Directory.GetDirectories, dir);
		}

		public static void MoveFile(string sourceFile, string destFile) {
			RunIOMethod(File.Move, sourceFile, destFile);
		}

		public static void WriteAllText(string file, string text) {
			RunIOMethod(File.WriteAllText, file, text);
		}

		public static void WriteAllBytes(string file, byte[] bytes) {
			RunIOMethod(File.WriteAllBytes, file, bytes);
		}

		public static string ReadAllText(string file) {
			return RunIOMethodWithReturn(File.ReadAllText, file);
		}

		public static StreamReader OpenText(string file) {
			return RunIOMethodWithReturn(File.OpenText, file);
		}

		public static long LengthOfFile(string file) {
			// A new FileInfo is made on each attempt, so the length is read fresh. A missing file
			// throws and is retried like any other failure.
			return RunIOMethodWithReturn((f) => { return new FileInfo(f).Length; }, file);
		}

		public static DateTime GetCreationTimeUtc(string file) {
			return RunIOMethodWithReturn(File.GetCreationTimeUtc, file);
		}	

		public static DateTime GetLastAccessTimeUtc(string file) {
			return RunIOMethodWithReturn(File.GetLastAccessTimeUtc, file);
		}

		// Wrapper method to run each IO method a certain number of times before failing
		private static void RunIOMethod<T>(Action<T> ioMethod, T param) {
			for (int count = 0; count < MAX_ATTEMPTS; count++) {
				try {
					ioMethod(param);
					// Leaving the loop after the first success keeps the action from running
					// again.
					break;
				} catch (Exception ex) {
					if (count < (MAX_ATTEMPTS - 1)) {
						// Sleep blocks the calling thread. A call that keeps failing therefore
						// holds that thread for about 120 ms plus the time of the attempts.
						Thread.Sleep(count * BASE_WAIT_PERIOD_MS);
					} else {
						// Only the final failure is logged, and earlier exceptions are dropped.
						// Target is the delegate's bound instance, which is null for static method
						// groups such as File.Delete.
						var attr = new Dictionary<string, Object> {
							{ "method", ioMethod.Method.Name },
							{ "file", Convert.ToString(param) },
							{ "target", Convert.ToString(ioMethod.Target) },
							{ "ex.Message", ex.Message },
							{ "ex.StackTrace", ex.StackTrace }
						};

						Log.Error(ex.GetType().Name, attributes: attr);
						throw ex;
					}
				}
			}
		}

		// Wrapper method to run each IO method a certain number of times before failing
		private static void RunIOMethod<T, K>(Action<T, K> ioMethod, T param1, K param2) {
			for (int count = 0; count < MAX_ATTEMPTS; count++) {
				try {
					ioMethod(param1, param2);
					break;
				} catch (Exception ex) {
					if (count < (MAX_ATTEMPTS - 1)) {
						Thread.Sleep(count * BASE_WAIT_PERIOD_MS);
					} else {
						var attr = new Dictionary<string, Object> {
							{ "method", ioMethod.Method.Name },
							{ "file", Convert.ToString(param1) },
							{ "param", Convert.ToString(param2) },
							{ "target", Convert.ToString(ioMethod.Target) },
							{ "ex.Message", ex.Message },
							{ "ex.StackTrace", ex.StackTrace }
						};

						Log.Error(ex.GetType().Name, attributes: attr);
						throw ex;
					}
				}
			}
		}

		// Wrapper method to run each IO method a certain number of times before failing
		private static T RunIOMethodWithReturn<T>(Func<string, T> ioMethod, string param) {
			for (int count = 0; count < MAX_ATTEMPTS; count++) {
				try {
					// Returning from inside the try ends the loop on the first success.
					return ioMethod(param);
				} catch (Exception ex) {
					if (count < (MAX_ATTEMPTS - 1)) {
						Thread.Sleep(count * BASE_WAIT_PERIOD_MS);
					} else {
						var attr = new Dictionary<string, Object> {
							{ "method", ioMethod.Method.Name },
							{ "file", Convert.ToString(param) },
							{ "target", Convert.ToString(ioMethod.Target) },
							{ "ex.Message", ex.Message },
							{ "ex.StackTrace", ex.StackTrace }
						};

						Log.Error(ex.GetType().Name, attributes: attr);
						throw ex;
					}
				}
			}

			// Never reached, because the last attempt either returns or rethrows. C# still
			// requires a value-returning method to end every path in a return or a throw.
			throw new IOException("Should be impossible to reach");
		}
	}
}
