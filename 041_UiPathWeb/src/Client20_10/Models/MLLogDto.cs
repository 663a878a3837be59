namespace UiPath.Web.Client20_10.Models {
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;
    
    /// <summary>
    /// One log record. Every field is optional, text fields are kept as raw strings, and nothing is
    /// parsed or validated.
    /// </summary>
    public class MLLogDto    {
        /// <summary>
        /// Initializes a new instance of the MLLogDto class.
        /// </summary>
        public MLLogDto()
        {
        }

        /// <summary>
        /// Initializes a new instance of the MLLogDto class.
        /// </summary>
        public MLLogDto(string accountId = default(string), string action = default(string), string authorizedParty = default(string), string code = default(string), string createdBy = default(string), System.DateTime? createdOn = default(System.DateTime?), string data = default(string), string entityId = default(string), string entityName = default(string), string entityTypeName = default(string), string errorLog = default(string), string id = default(string), string level = default(string), string message = default(string), MLLogDtoMetadata metadata = default(MLLogDtoMetadata), string orgId = default(string), string severity = default(string), string tenantId = default(string), string type = default(string), string userId = default(string), string userName = default(string))
        {
            // The assignments copy the arguments straight onto the properties with no trimming or
            // defaults.
            AccountId = accountId;
            Action = action;
            AuthorizedParty = authorizedParty;
            Code = code;
            CreatedBy = createdBy;
            // CreatedOn is the only date field and may be null when the server omits it.
            CreatedOn = createdOn;
            // Data and ErrorLog are plain strings; any structure inside them is left for the
            // caller to parse.
            Data = data;
            EntityId = entityId;
            EntityName = entityName;
            EntityTypeName = entityTypeName;
            ErrorLog = errorLog;
            Id = id;
            // Level and Severity are both free text with no enum or parsing applied, so their
            // values are not checked against any fixed set.
            Level = level;
            Message = message;
            // Metadata is a nested object and may be null, so readers must check it before reading
            // its fields.
            Metadata = metadata;
            OrgId = orgId;
            Severity = severity;
            TenantId = tenantId;
            Type = type;
            UserId = userId;
            UserName = userName;
        }
    
        /// <summary>
        /// Gets or sets the AccountId value.
        /// </summary>
        [JsonProperty(PropertyName = "AccountId")]
        public string AccountId { get; set; }
    
        /// <summary>
        /// Gets or sets the Action value.
        /// </summary>
        [JsonProperty(PropertyName = "Action")]
        public string Action { get; set; }
    
        /// <summary>
        /// Gets or sets the AuthorizedParty value.
        /// </summary>
        [JsonProperty(PropertyName = "AuthorizedParty")]
        public string AuthorizedParty { get; set; }
    
        /// <summary>
        /// Gets or sets the Code value.
        /// </summary>
        [JsonProperty(PropertyName = "Code")]
        public string Code { get; set; }
    
        /// <summary>
        /// Gets or sets the CreatedBy value.
        /// </summary>
        [JsonProperty(PropertyName = "CreatedBy")]
        public string CreatedBy { get; set; }
    
        /// <summary>
        /// Gets or sets the CreatedOn value.
        /// </summary>
        [JsonProperty(PropertyName = "CreatedOn")]
        public System.DateTime? CreatedOn { get; set; }
    
        /// <summary>
        /// Gets or sets the Data value.
        /// </summary>
        [JsonProperty(PropertyName = "Data")]
        public string Data { get; set; }
    
        /// <summary>
        /// Gets or sets the EntityId value.
        /// </summary>
        [JsonProperty(PropertyName = "EntityId")]
        public string EntityId { get; set; }
    
        /// <summary>
        /// Gets or sets the EntityName value.
        /// </summary>
        [JsonProperty(PropertyName = "EntityName")]
        public string EntityName { get; set; }
    
        /// <summary>
        /// Gets or sets the EntityTypeName value.
        /// </summary>
        [JsonProperty(PropertyName = "EntityTypeName")]
        public string EntityTypeName { get; set; }
    
        /// <summary>
        /// Gets or sets the ErrorLog value.
        /// </summary>
        [JsonProperty(PropertyName = "ErrorLog")]
        public string ErrorLog { get; set; }
    
        /// <summary>
        /// Gets or sets the Id value.
        /// </summary>
        [JsonProperty(PropertyName = "Id")]
        public string Id { get; set; }
    
        /// <summary>
        /// Gets or sets the Level value.
        /// </summary>
        [JsonProperty(PropertyName = "Level")]
        public string Level { get; set; }
    
        /// <summary>
        /// Gets or sets the Message value.
        /// </summary>
        [JsonProperty(PropertyName = "Message")]
        public string Message { get; set; }
    
        /// <summary>
        /// Gets or sets the Metadata value.
        /// </summary>
        [JsonProperty(PropertyName = "Metadata")]
        public MLLogDtoMetadata Metadata { get; set; }
    
        /// <summary>
        /// Gets or sets the OrgId value.
        /// </summary>
        [JsonProperty(PropertyName = "OrgId")]
        public string OrgId { get; set; }
    
        /// <summary>
        /// Gets or sets the Severity value.
        /// </summary>
        [JsonProperty(PropertyName = "Severity")]
        public string Severity { get; set; }
    
        /// <summary>
        /// Gets or sets the TenantId value.
        /// </summary>
        [JsonProperty(PropertyName = "TenantId")]
        public string TenantId { get; set; }
    
        /// <summary>
        /// Gets or sets the Type value.
        /// </summary>
        [JsonProperty(PropertyName = "Type")]
        public string Type { get; set; }
    
        /// <summary>
        /// Gets or sets the UserId value.
        /// </summary>
        [JsonProperty(PropertyName = "UserId")]
        public string UserId { get; set; }
    
        /// <summary>
        /// Gets or sets the UserName value.
        /// </summary>
        [JsonProperty(PropertyName = "UserName")]
        public string UserName { get; set; }
    }
}
