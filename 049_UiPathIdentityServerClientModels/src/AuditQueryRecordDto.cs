/*
 * Holds one audit record as it is read from or written to JSON: a nullable timestamp and eight
 * string fields, each bound by a JsonProperty attribute to a camelCase key. Both constructors end
 * by calling CustomInit, so any defaults it sets apply however the object is built.
 */
namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;

    public partial class AuditQueryRecordDto
    {
        /// <summary>
        /// Initializes a new instance of the AuditQueryRecordDto class.
        /// </summary>
        public AuditQueryRecordDto()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the AuditQueryRecordDto class.
        /// </summary>
        public AuditQueryRecordDto(System.DateTime? createdOn = default(System.DateTime?), string category = default(string), string action = default(string), string auditLogDetails = default(string), string userName = default(string), string email = default(string), string message = default(string), string detailsVersion = default(string), string source = default(string))
        {
            // Every parameter is optional, so a call such as new AuditQueryRecordDto(category:
            // "x") leaves the other eight properties null before CustomInit runs.
            CreatedOn = createdOn;
            Category = category;
            Action = action;
            AuditLogDetails = auditLogDetails;
            UserName = userName;
            Email = email;
            Message = message;
            DetailsVersion = detailsVersion;
            Source = source;
            // CustomInit runs after the assignments, so it sees the values that were passed and
            // can replace them; if no part of the partial class implements it, the call does
            // nothing.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Nullable, so a record can be built without a time, and a missing or null createdOn key
        /// leaves this null.
        /// </summary>
        [JsonProperty(PropertyName = "createdOn")]
        public System.DateTime? CreatedOn { get; set; }

        [JsonProperty(PropertyName = "category")]
        public string Category { get; set; }

        [JsonProperty(PropertyName = "action")]
        public string Action { get; set; }

        [JsonProperty(PropertyName = "auditLogDetails")]
        public string AuditLogDetails { get; set; }

        [JsonProperty(PropertyName = "userName")]
        public string UserName { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "message")]
        public string Message { get; set; }

        [JsonProperty(PropertyName = "detailsVersion")]
        public string DetailsVersion { get; set; }

        [JsonProperty(PropertyName = "source")]
        public string Source { get; set; }

    }
}
