/*
 * Keeps only the latest pushed user notification and limits how often it is released. Push
 * overwrites the held notification and attaches its message data. Pop records the send time and
 * returns the notification, which is null if nothing was pushed.
 */
using System;
using Abp.Notifications;
using Abp.Timing;
using UiPath.Core.Alerts.Model;

namespace UiPath.Core.Alerts
{
    internal class AggregateUserNotification
    {
        private const int NotificationIntervalInSeconds = 5;

        private DateTime _sentAt;
        private UserNotification _notification;
        
        /// <summary>
        /// This is true until the first Pop, because _sentAt starts at DateTime.MinValue. After a
        /// Pop at time t, it stays false until more than 5 seconds have passed.
        /// </summary>
        public bool CanSend => (Clock.Now - _sentAt).TotalSeconds > NotificationIntervalInSeconds;

        public AggregateUserNotification()
        {
            _sentAt = DateTime.MinValue;
            _notification = null;
        }

        public void Push(UserNotification userNotification, NotificationInfo notificationInfo)
        {
            _notification = userNotification;
            _notification.Notification.Data = NotificationWithMessageData.FromEntity(notificationInfo);
        }

        public UserNotification Pop()
        {
            _sentAt = Clock.Now;
            return _notification;
        }
    }
}
