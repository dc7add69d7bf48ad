// Stand-in for prime31's Etcetera plug-in for Android (not its code): local notifications are recorded with the
// time they would show; there is no device to show them.
using System;
using System.Collections.Generic;

public static class EtceteraAndroid
{
	public class Notification
	{
		public int requestCode;
		public DateTime fireTimeUtc;
		public string title;
		public string subtitle;
		public string tickerText;
		public string extraData;
		public string smallIcon;
		public string largeIcon;
	}

	private static readonly List<Notification> _scheduled = new List<Notification>();

	public static List<Notification> ScheduledNotifications
	{
		get { return _scheduled; }
	}

	// A notification with the same request code replaces the earlier one, as Android's alarms do.
	public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData, string smallIcon, string largeIcon, int requestCode = -1)
	{
		if (requestCode >= 0)
			cancelNotification(requestCode);
		else
			requestCode = _scheduled.Count == 0 ? 0 : _scheduled[_scheduled.Count - 1].requestCode + 1;
		_scheduled.Add(new Notification
		{
			requestCode = requestCode,
			fireTimeUtc = DateTime.UtcNow.AddSeconds(secondsFromNow),
			title = title,
			subtitle = subtitle,
			tickerText = tickerText,
			extraData = extraData,
			smallIcon = smallIcon,
			largeIcon = largeIcon
		});
		return requestCode;
	}

	public static void cancelNotification(int notificationId)
	{
		_scheduled.RemoveAll(n => n.requestCode == notificationId);
	}

	public static void cancelAllNotifications()
	{
		_scheduled.Clear();
	}
}
