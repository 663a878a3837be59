/*
 * Notification of a type chosen by the caller, carrying a process key.
 */
using System;
using UiPath.Core.Enums;

namespace UiPath.Core.Model.Notifications
{
    public class ProcessNotification : BaseNotification
    {
        public ProcessNotification(NotificationType type) : base(type) { }

        public Guid ProcessKey { get; set; }
    }
}
