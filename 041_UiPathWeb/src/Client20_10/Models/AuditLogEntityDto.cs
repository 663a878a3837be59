namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// Audit Log Details
    /// </summary>
    public class AuditLogEntityDto
    {
        /// <summary>
        /// Initializes a new instance of the AuditLogEntityDto class.
        /// </summary>
        public AuditLogEntityDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the AuditLogEntityDto class.
        /// </summary>
        public AuditLogEntityDto(long? auditLogId = default(long?), string customData = default(string), long? entityId = default(long?), string entityName = default(string), AuditLogEntityDtoAction? action = default(AuditLogEntityDtoAction?), long? id = default(long?))
        {
            // Every parameter defaults to null, so any argument left out leaves its property null;
            // nothing here is required or checked.
            AuditLogId = auditLogId;
            CustomData = customData;
            EntityId = entityId;
            EntityName = entityName;
            // Action travels as a member name such as "Update", and a JSON null leaves it null. A
            // name the enum lacks makes the string converter fail instead.
            Action = action;
            Id = id;
        }

        /// <summary>
        ///  Audit log id
        /// </summary>
        [JsonProperty(PropertyName = "AuditLogId")]
        public long? AuditLogId { get; set; }

        /// <summary>
        /// Custom entity payload
        /// </summary>
        [JsonProperty(PropertyName = "CustomData")]
        public string CustomData { get; set; }

        /// <summary>
        /// The entity id
        /// </summary>
        [JsonProperty(PropertyName = "EntityId")]
        public long? EntityId { get; set; }

        /// <summary>
        /// The entity name
        /// </summary>
        [JsonProperty(PropertyName = "EntityName")]
        public string EntityName { get; set; }

        /// <summary>
        /// The execution action that triggered the entity log
        /// </summary>
        [JsonProperty(PropertyName = "Action")]
        public AuditLogEntityDtoAction? Action { get; set; }

        /// <summary>
        ///  Item id
        /// </summary>
        [JsonProperty(PropertyName = "Id")]
        public long? Id { get; set; }

    }
}
