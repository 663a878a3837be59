using System;
using UiPath.Platform.AuditService.Data.Entities;

namespace UiPath.Platform.Audit.Client.Dtos
{
    /// <summary>
    /// Data Transfer Object for AuditEvent Entity mapped from AuditEventData From API call
    /// </summary>
    public class AuditEventDto
    {
        /// <summary>
        /// Event schema version
        /// </summary>
        public AuditVersion Version { get; set; }

        /// <summary>
        /// Event source service name in UiPath products
        /// </summary>
        public string Source { get; set; } = string.Empty;

        /// <summary>
        /// Event Category as defined in the product
        /// </summary>
        public string Category { get; set; } = string.Empty;

        /// <summary>
        /// The action that has been evaluated
        /// </summary>
        public string Action { get; set; } = string.Empty;

        /// <summary>
        /// Object that may contain event details
        /// </summary>
        public object? Details { get; set; }

        /// <summary>
        /// Version of the details object that can be used
        /// to control schema of the details object.
        /// </summary>
        public string DetailsVersion { get; set; } = string.Empty;

        /// <summary>
        /// Id of the initial action that may have triggered event
        /// </summary>
        public Guid? OperationId { get; set; }

        /// <summary>
        /// Whether this event has been triggered by a user
        /// </summary>
        public bool IsUserEvent { get; set; }

        /// <summary>
        /// User object that has been involved in event trigger
        /// </summary>
        public AuditUserDto? User { get; set; }
    }

    /// <summary>
    /// Every field is optional, so a user with only some of id, name or email can still be
    /// recorded.
    /// </summary>
    public class AuditUserDto
    {
        /// <summary>
        /// External User Id
        /// </summary>
        public Guid? Id { get; set; }

        /// <summary>
        /// Full user name
        /// </summary>
        public string? FullName { get; set; }

        /// <summary>
        /// Email
        /// </summary>
        public string? Email { get; set; }
    }
}
