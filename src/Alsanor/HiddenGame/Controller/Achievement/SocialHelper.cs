using System;
using UnityEngine;

namespace Alsanor.HiddenGame.Controller.Achievement
{
	/// <summary>
	/// Access to the active social platform (Google Play Games on the device). Scores and progress
	/// are reported only for a signed-in player.
	/// </summary>
	public static class SocialHelper
	{
		public static void AuthenticateIfNecessary(Action<bool> callback)
		{
			if (Social.localUser.authenticated)
			{
				if (callback != null)
				{
					callback(true);
				}
				return;
			}
			Social.localUser.Authenticate(success =>
			{
				if (callback != null)
				{
					callback(success);
				}
			});
		}

		/// <summary>
		/// Platforms that know a sign-out (Google Play Games) are signed out; others keep their user.
		/// </summary>
		public static void SignOut()
		{
			var signOut = Social.Active.GetType().GetMethod("SignOut", Type.EmptyTypes);
			if (signOut != null)
			{
				signOut.Invoke(Social.Active, null);
			}
		}

		public static void ReportScore(string leaderboardId, long score)
		{
			if (!Social.localUser.authenticated)
			{
				return;
			}
			Social.ReportScore(score, leaderboardId, success =>
			{
				if (!success)
				{
					AlsanorDebug.LogWarning("Could not report score", leaderboardId, score);
				}
			});
		}

		/// <summary>
		/// Progress is a percentage; 100 unlocks the achievement.
		/// </summary>
		public static void ReportProgress(string achievementId, double progress)
		{
			if (!Social.localUser.authenticated)
			{
				return;
			}
			Social.ReportProgress(achievementId, progress, success =>
			{
				if (!success)
				{
					AlsanorDebug.LogWarning("Could not report achievement", achievementId, progress);
				}
			});
		}
	}
}
