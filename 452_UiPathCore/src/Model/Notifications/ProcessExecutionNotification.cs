/*
 * Base for process start and stop notifications serialized with Json.NET. Subclass constructors
 * set NotificationType, which is hidden from JSON and exposed instead as its name through Type.
 */
using Newtonsoft.Json;
using System;
using UiPath.Core.Enums;

namespace UiPath.Core.Model.Notifications
{
    public abstract class ProcessExecutionNotification
    {
        [JsonIgnore]
        public NotificationType NotificationType { get; protected set; }

        public string Type => NotificationType.ToString("G");

        public Guid Id => _id;

        public Guid ProcessKey { get; set; }

        public Guid JobKey { get; set; }

        /// <summary>
        /// Generated once at construction and exposed read-only through Id, so each instance keeps
        /// its own value.
        /// </summary>
        private readonly Guid _id = Guid.NewGuid();
    }
}
