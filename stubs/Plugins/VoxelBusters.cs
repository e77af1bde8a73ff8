// Stand-in for VoxelBusters Native Plugins (NPBinding notifications, sharing, UI; VoxelBusters.Utility): records what it is asked.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VoxelBusters.Utility
{
    public static class UtilityNamespace { }
}

namespace VoxelBusters.NativePlugins
{
    [Flags]
    public enum NotificationType { None = 0, Badge = 1, Alert = 4 }

    public enum eNotificationRepeatInterval { NONE = 0 }

    public enum eShareResult { CLOSED = 0 }

    public delegate void SharingCompletion(eShareResult _result);

    public class CrossPlatformNotification
    {
        public class iOSSpecificProperties
        {
            public string AlertAction { get; set; }
            public bool HasAction { get; set; }
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle { get; set; }
            public string TickerText { get; set; }
            public string LargeIcon { get; set; }
        }

        public string AlertBody { get; set; }
        public DateTime FireDate { get; set; }
        public eNotificationRepeatInterval RepeatInterval { get; set; }
        public IDictionary UserInfo { get; set; }
        public iOSSpecificProperties iOSProperties { get; set; }
        public AndroidSpecificProperties AndroidProperties { get; set; }
    }

    public class NotificationService
    {
        public readonly List<CrossPlatformNotification> ScheduledNotifications = new List<CrossPlatformNotification>();
        public NotificationType RegisteredTypes { get; private set; }
        public int CancelAllCalls { get; private set; }
        private int nextId;

        public void RegisterNotificationTypes(NotificationType _notificationTypes) { RegisteredTypes = _notificationTypes; }

        /// <summary>
        /// Unlike the plugin, nothing is scheduled on the device: the notification is only kept in
        /// the list, under an ID of the form notification-1, notification-2 and so on, stored in
        /// its UserInfo.
        /// </summary>
        public string ScheduleLocalNotification(CrossPlatformNotification _notification)
        {
            if (_notification == null) return null;
            string id = "notification-" + (++nextId);
            if (_notification.UserInfo == null) _notification.UserInfo = new Dictionary<string, string>();
            _notification.UserInfo["np-notification-identifier"] = id;
            ScheduledNotifications.Add(_notification);
            return id;
        }

        public void CancelAllLocalNotification()
        {
            CancelAllCalls++;
            ScheduledNotifications.Clear();
        }
    }

    public class ShareSheet
    {
        public string Text { get; set; }
        public string URL { get; set; }
        public bool HasScreenShot { get; private set; }

        public void AttachScreenShot() { HasScreenShot = true; }
    }

    public class Sharing
    {
        public readonly List<ShareSheet> ShownSheets = new List<ShareSheet>();

        /// <summary>
        /// No sheet is shown here; the completion is always posted with CLOSED, whatever the user
        /// would choose.
        /// </summary>
        public void ShowView(ShareSheet _shareSheet, SharingCompletion _onCompletion)
        {
            ShownSheets.Add(_shareSheet);
            if (_onCompletion != null) Engine.Post(() => _onCompletion(eShareResult.CLOSED));
        }
    }

    public class UI
    {
        public int PopoverPointRequests { get; private set; }

        public void SetPopoverPointAtLastTouchPosition() { PopoverPointRequests++; }
    }

    public static class NPBinding
    {
        public static NotificationService NotificationService { get; private set; }
        public static Sharing Sharing { get; private set; }
        public static UI UI { get; private set; }

        static NPBinding() { TestReset(); }

        public static void TestReset()
        {
            NotificationService = new NotificationService();
            Sharing = new Sharing();
            UI = new UI();
        }
    }
}
