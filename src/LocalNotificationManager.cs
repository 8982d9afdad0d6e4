/*
 * Schedules reminder notifications on the device when the app is paused or quits, and cancels them
 * all when it resumes. ScheduleNotifications asks ScheduleNotification for each reminder kind in
 * turn, and each request is built by GetNotification from a fixed title, a per-kind message and a
 * per-kind date. A kind whose date comes back null is skipped. The dates are read from coin and
 * daily-reward state held elsewhere in the game.
 */
using System;
using Lanretor.Util;
using UnityEngine;

public class LocalNotificationManager : MonoBehaviour
{
	public enum NotificationType {
		CoinsFull,
		DailyReward,
		DailyReward24h,
		DailyReward48h,
		DailyReward1wk,
		MembershipExpired
	}

	public class LocalNotification
	{
		public NotificationType notificationType;
		public string title;
		public string message;
		public DateTime? notificationDate;
	}

	/// <summary>
	/// Set in Start; stays null until then.
	/// </summary>
	private UTNotifications.Manager notificationsManager;

	public void Start()
	{
		notificationsManager = UTNotifications.Manager.Instance;
		// The three arguments are passed as fixed literals; this must run before any schedule or
		// cancel call.
		notificationsManager.Initialize(false, 0, false);
	}

	private void OnApplicationPause(bool isPause)
	{
		// Reminders exist only while the app is in the background: they are scheduled on pause and
		// all cancelled on resume.
		if (isPause) {
			ScheduleNotifications();
		}
		else {
			ClearNotifications();
		}
	}

	private void OnApplicationQuit()
	{
		ScheduleNotifications();
	}

	private void ClearNotifications()
	{
		// Pause or quit can arrive before Start has assigned the manager, hence the null check.
		if (notificationsManager != null) {
			notificationsManager.CancelAllNotifications();
		}
	}

	private void ScheduleNotifications()
	{
		// The dates below read save data, so nothing is scheduled until the account is ready.
		if (!SingletonBehaviour<AccountManager>.Instance.IsInitialized) {
			return;
		}

		ScheduleNotification(NotificationType.CoinsFull);
		ScheduleNotification(NotificationType.DailyReward);
		ScheduleNotification(NotificationType.DailyReward24h);
		ScheduleNotification(NotificationType.DailyReward48h);
		ScheduleNotification(NotificationType.DailyReward1wk);
	}

	private LocalNotification GetNotification(NotificationType notificationType)
	{
		LocalNotification localNotification = new LocalNotification {
			notificationType = notificationType,
			title = GetNotificationTitle(notificationType),
			message = GetNotificationMessage(notificationType),
			notificationDate = GetNotificationDate(notificationType)
		};

		return localNotification;
	}

	/// <summary>
	/// Returns null for a kind that should not be shown, such as CoinsFull when coins are already
	/// at the limit, DailyReward before one is started, and MembershipExpired.
	/// </summary>
	private DateTime? GetNotificationDate(NotificationType notificationType)
	{
		DateTime? notificationDate = null;
		switch (notificationType) {
			case NotificationType.CoinsFull:
				int coins = Grid.coinManager.coinLimit - Grid.coinManager.Coins;
				if (coins > 0) {
					float countdownTime = Grid.coinManager.coinTimer.countdownTime;
					// Example: limit 10, coins 7, countdownTime 60 and Timer 20 give 3 * 60 - 20 =
					// 160 seconds from now.
					float timeToFullChest = (coins * countdownTime) - Grid.coinManager.coinTimer.Timer;
					notificationDate = DateTime.Now.AddSeconds(timeToFullChest);
				}
				break;
			case NotificationType.DailyReward:
				if (Grid.dailyRewardManager.HasStartedDailyReward()) {
					notificationDate = SingletonBehaviour<AccountManager>.Instance.SaveData.DailyRewardClaimDate.AddDays(1);
				}
				break;
			case NotificationType.DailyReward24h:
				notificationDate = DateTime.Now.AddDays(1);
				break;
			case NotificationType.DailyReward48h:
				notificationDate = DateTime.Now.AddDays(2);
				break;
			case NotificationType.DailyReward1wk:
				notificationDate = DateTime.Now.AddDays(7);
				break;
			case NotificationType.MembershipExpired:
				break;
		}
		return notificationDate;
	}

	private string GetNotificationTitle(NotificationType notificationType)
	{
		return "Pocket Arcade";
	}

	private string GetNotificationMessage(NotificationType notificationType)
	{
		string message = string.Empty;
		switch (notificationType) {
			case NotificationType.CoinsFull:
				message = "Your coin chest is full. Come back and play now!";
				break;
			case NotificationType.DailyReward:
				message = "You have an unclaimed reward. Check it out!";
				break;
			case NotificationType.DailyReward24h:
				message = "Grab your Pocket Arcade daily rewards today!";
				break;
			case NotificationType.DailyReward48h:
				message = "Grab your Pocket Arcade daily rewards today!";
				break;
			case NotificationType.DailyReward1wk:
				message = "Grab your Pocket Arcade daily rewards today!";
				break;
			case NotificationType.MembershipExpired:
				break;
		}
		return message;
	}

	private void ScheduleNotification(NotificationType notificationType)
	{
		LocalNotification localNotification = GetNotification(notificationType);
		if (localNotification.notificationDate.HasValue) {
			// The enum's integer value is used as the notification id, so each kind has one fixed
			// id.
			notificationsManager.ScheduleNotification(localNotification.notificationDate.Value, localNotification.title, localNotification.message, (int) localNotification.notificationType);
		}
	}
}
