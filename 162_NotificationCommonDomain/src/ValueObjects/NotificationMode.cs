/*
 * A value-object form of the notification mode, built on EnumValueObject with one string key per
 * instance.
 */
using UiPath.SharedKernel.ValueObjects;

namespace Notification.Common.Domain.ValueObjects
{
    public class NotificationMode : EnumValueObject<NotificationMode>
    {
        protected NotificationMode() 
        { }

        public NotificationMode(string key) 
            : base(key) 
        { }

        /// <summary>
        /// Shared static instances whose keys match the member names.
        /// </summary>
        public static readonly NotificationMode InApp = new NotificationMode("InApp");
        public static readonly NotificationMode Email = new NotificationMode("Email");
    }
}
