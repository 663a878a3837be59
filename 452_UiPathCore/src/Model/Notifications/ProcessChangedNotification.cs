/*
 * Notification that names a process and the package id and version it uses; the caller picks the
 * NotificationType, which the base turns into the Type string.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.Core.Enums;

namespace UiPath.Core.Model.Notifications
{
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used for deserialization")]
    public class ProcessChangedNotification : BaseNotification
    {
        public ProcessChangedNotification(NotificationType type)
            : base(type)
        {
        }


        public string ProcessName { get; set; }

        public string PackageId { get; set; }

        public string PackageVersion { get; set; }

    }
}
