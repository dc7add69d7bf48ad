using System;

namespace GooglePlayGames
{
	/// <summary>
	/// Report progress callback implementation. Useful for tests only.
	/// </summary>
	internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
