/*
 * Process execution notification whose constructor sets the inherited NotificationType to None
 * after the base constructor has run.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.Core.Enums;

namespace UiPath.Core.Model.Notifications
{
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used for deserialization")]
    public class NoneNotification : ProcessExecutionNotification

    {
        public NoneNotification()
            : base()
        {
            NotificationType = NotificationType.None;
        }


    }
}
