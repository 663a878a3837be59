using System;

namespace UiPath.Platform.AuditService.Data.Entities
{
    /// <summary>
    /// One stored audit event of an organization; the ingestion service maps it from the event sent to the API.
    /// </summary>
    public class AuditEvent
    {
        public Guid Id { get; set; }

        public Guid OrganizationId { get; set; }

        public AuditVersion Version { get; set; }

        public string Source { get; set; }

        public string Category { get; set; }

        public string Action { get; set; }

        /// <summary>
        /// The event's details as JSON text.
        /// </summary>
        public string Details { get; set; }

        public string DetailsVersion { get; set; }

        public Guid? OperationId { get; set; }

        public bool IsUserEvent { get; set; }

        public Guid? UserId { get; set; }

        public string FullName { get; set; }

        public string Email { get; set; }
    }
}
