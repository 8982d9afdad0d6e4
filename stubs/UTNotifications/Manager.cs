// Stand-in for UTNotifications' Manager: the device's notification centre, recording scheduled and cancelled notifications.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
    public class Manager
    {
        public class Scheduled { public DateTime time; public int id; }

        static Manager _instance;
        static Manager() { Engine.Resetting += () => _instance = null; }
        public static Manager Instance { get { return _instance ?? (_instance = new Manager()); } }

        /// <summary>Stand-in only: the notifications waiting to be shown.</summary>
        public readonly List<Scheduled> Notifications = new List<Scheduled>();

        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false) { return true; }

        /// <summary>
        /// Title and text are dropped and only time and id are kept, while the real plugin shows
        /// them on the device.
        /// </summary>
        public void ScheduleNotification(DateTime triggerDateTime, string title, string text, int id)
        {
            Notifications.RemoveAll(n => n.id == id);
            Notifications.Add(new Scheduled { time = triggerDateTime, id = id });
        }

        public void CancelAllNotifications() { Notifications.Clear(); }
    }
}
