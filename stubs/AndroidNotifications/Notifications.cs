/*
 * Stand-in for the AndroidScheduledNotifications plug-in (Android local notifications). Not
 * rebuilt: it keeps what is scheduled in the public list Scheduled and logs each scheduling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AndroidScheduledNotifications
{
	public class ScheduledNotification
	{
		public int Id;
		public string Title;
		public string Text;
		public string Ticker;
		public DateTime FireTimeUtc;
	}

	public static class Notifications
	{
		public static readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

		/// <summary>Clears the notifications shown in the tray; the stand-in shows none.</summary>
		public static void ClearAllNotifications()
		{
		}

		public static void ClearScheduledNotifications(int id)
		{
			Scheduled.RemoveAll(n => n.Id == id);
		}

		public static void ScheduleNotification(int id, string title, string text, string ticker, int delaySec)
		{
			var notification = new ScheduledNotification {
				Id = id, Title = title, Text = text, Ticker = ticker,
				FireTimeUtc = DateTime.UtcNow.AddSeconds(delaySec)
			};
			Scheduled.Add(notification);
			Debug.LogFormat("Android notification {0} scheduled in {1} s: {2}", id, delaySec, title);
		}
	}
}
