namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Linq;

    /// <summary>
    /// Represents a ping model event.
    /// </summary>
    public partial class PingEventDto
    {
        /// <summary>
        /// Initializes a new instance of the PingEventDto class.
        /// </summary>
        public PingEventDto()
        {
            // The parameterless constructor leaves Type and EventId null, so Validate fails until
            // both are set.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the PingEventDto class.
        /// </summary>
        /// <param name="type">The type of the payload. Please do not use
        /// reserved names: RobotSessionPing,
        /// RobotSessionSummary.Overview, RobotSessionSummary.Robot,
        /// RobotSessionSummary.Globals, RobotSessionSummary.Jobs,
        /// RobotSessionSummary.Queues, RobotSessionSummary.Processes
        /// </param>
        /// <param name="eventId">Gets or sets the unique id representing a
        /// single event, max length 50 characters</param>
        /// <param name="timestamp">Gets or sets the timestamp invalid format
        /// is {0}</param>
        /// <param name="tenantId">Gets or sets the tenant will be computed
        /// from the authentication token. If provided it will only be used in
        /// logging.</param>
        /// <param name="organizationUnitId">Gets or sets the organization unit
        /// Id, will be computed from the extended token. If provided it will
        /// only be used in logging.</param>
        /// <param name="userId">Gets or sets the user that produced this
        /// event, will be computed from the identity/authentication token. If
        /// provided it will only be used in logging.</param>
        public PingEventDto(string type, string eventId, System.DateTime timestamp, int? tenantId = default(int?), long? organizationUnitId = default(long?), long? userId = default(long?))
        {
            // Nothing is checked here. The null and length rules apply only when Validate is
            // called.
            Type = type;
            EventId = eventId;
            Timestamp = timestamp;
            TenantId = tenantId;
            OrganizationUnitId = organizationUnitId;
            UserId = userId;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();



        /// <summary>
        /// Gets or sets the type of the payload. Please do not use reserved
        /// names: RobotSessionPing,
        /// RobotSessionSummary.Overview, RobotSessionSummary.Robot,
        /// RobotSessionSummary.Globals, RobotSessionSummary.Jobs,
        /// RobotSessionSummary.Queues, RobotSessionSummary.Processes
        /// </summary>
        [JsonProperty(PropertyName = "Type")]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the unique id representing a single event, max length
        /// 50 characters
        /// </summary>
        [JsonProperty(PropertyName = "EventId")]
        public string EventId { get; set; }

        /// <summary>
        /// Gets or sets the timestamp invalid format is {0}
        /// </summary>
        [JsonProperty(PropertyName = "Timestamp")]
        public System.DateTime Timestamp { get; set; }

        /// <summary>
        /// Gets or sets the tenant will be computed from the authentication
        /// token. If provided it will only be used in logging.
        /// </summary>
        [JsonProperty(PropertyName = "TenantId")]
        public int? TenantId { get; set; }

        /// <summary>
        /// Gets or sets the organization unit Id, will be computed from the
        /// extended token. If provided it will only be used in logging.
        /// </summary>
        [JsonProperty(PropertyName = "OrganizationUnitId")]
        public long? OrganizationUnitId { get; set; }

        /// <summary>
        /// Gets or sets the user that produced this event, will be computed
        /// from the identity/authentication token. If provided it will only be
        /// used in logging.
        /// </summary>
        [JsonProperty(PropertyName = "UserId")]
        public long? UserId { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // The checks run in order, and the first one that fails throws. If both Type and
            // EventId are null, only the error for Type is reported.
            if (Type == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Type");
            }
            // EventId must be present. An empty string passes because no lower bound above zero is
            // applied.
            if (EventId == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "EventId");
            }
            if (EventId != null)
            {
                // The limit is inclusive: 50 characters pass and 51 throw. Length counts UTF-16
                // code units, not characters as a reader sees them.
                if (EventId.Length > 50)
                {
                    throw new ValidationException(ValidationRules.MaxLength, "EventId", 50);
                }
                // A string length can never be negative, so this check never throws.
                if (EventId.Length < 0)
                {
                    throw new ValidationException(ValidationRules.MinLength, "EventId", 0);
                }
            }
        }
    }
}
