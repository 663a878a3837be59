/*
 * Base notification that gets a new random Id when it is built and exposes its NotificationType as
 * text for serialization.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using UiPath.Core.Enums;

namespace UiPath.Core.Model.Notifications
{
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used for deserialization")]
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global", Justification = "Used for deserialization")]
    public class BaseNotification
    {
        private readonly NotificationType _type;

        public BaseNotification(NotificationType type)
        {
            Id = Guid.NewGuid();
            _type = type;
        }

        public Guid Id { get; private set; }

        /// <summary>
        /// Format "G" gives the enum member name, or the number when the value is not a defined
        /// member.
        /// </summary>
        public string Type => _type.ToString("G");

        public Guid ProcessKey { get; set; }
    }
}
