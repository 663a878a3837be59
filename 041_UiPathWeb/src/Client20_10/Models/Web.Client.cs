namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public partial class ScheduledJobsCounts
    {
        /// <summary>
        /// Initializes a new instance of the ScheduledJobsCounts class.
        /// </summary>
        public ScheduledJobsCounts()
        {
            // With the parameterless constructor every property keeps its type default, so all
            // values stay null until set or deserialized.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the ScheduledJobsCounts class.
        /// </summary>
        public ScheduledJobsCounts(long? processId = default(long?), string processName = default(string), string packageName = default(string), string fullyQualifiedName = default(string), string environmentName = default(string), int? countScheduled = default(int?))
        {
            ProcessId = processId;
            ProcessName = processName;
            PackageName = packageName;
            FullyQualifiedName = fullyQualifiedName;
            EnvironmentName = environmentName;
            CountScheduled = countScheduled;
            // CustomInit runs after every assignment, so any defaults it sets override the
            // constructor arguments rather than being overwritten by them.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "processId")]
        public long? ProcessId { get; set; }

        [JsonProperty(PropertyName = "processName")]
        public string ProcessName { get; set; }

        [JsonProperty(PropertyName = "packageName")]
        public string PackageName { get; set; }

        [JsonProperty(PropertyName = "fullyQualifiedName")]
        public string FullyQualifiedName { get; set; }

        [JsonProperty(PropertyName = "environmentName")]
        public string EnvironmentName { get; set; }

        /// <summary>
        /// CountScheduled is nullable, so a field the server omits stays null and can be told apart
        /// from a real count of 0.
        /// </summary>
        [JsonProperty(PropertyName = "countScheduled")]
        public int? CountScheduled { get; set; }

    }
}
namespace UiPath.Web.Client20_10.Models
{
    using System;

    internal static class SearchContextEnumExtension
    {
        internal static string ToSerializedValue(this SearchContext? value)
        {
            // A null nullable maps to null text rather than throwing. Otherwise this defers to the
            // non-nullable overload.
            return value == null ? null : value.Value.ToSerializedValue();
        }

        /// <summary>
        /// Text is returned only for the three named members. Any other value, such as an integer
        /// cast to SearchContext, yields null.
        /// </summary>
        internal static string ToSerializedValue(this SearchContext value)
        {
            switch( value )
            {
                case SearchContext.All:
                    return "All";
                case SearchContext.Users:
                    return "Users";
                case SearchContext.Groups:
                    return "Groups";
            }
            return null;
        }

        /// <summary>
        /// Matching is exact and case-sensitive: "all", "ALL" or null all give null rather than
        /// throwing. This switch and the one above must list the same members so text round-trips.
        /// </summary>
        internal static SearchContext? ParseSearchContext(this string value)
        {
            switch( value )
            {
                case "All":
                    return SearchContext.All;
                case "Users":
                    return SearchContext.Users;
                case "Groups":
                    return SearchContext.Groups;
            }
            return null;
        }
    }
}
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public partial class SecretDto
    {
        /// <summary>
        /// Initializes a new instance of the SecretDto class.
        /// </summary>
        public SecretDto()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the SecretDto class.
        /// </summary>
        public SecretDto(System.Guid? id = default(System.Guid?), string value = default(string), long? credentialStoreId = default(long?))
        {
            // No property here is validated. Id, Value and CredentialStoreId may each be null, and
            // Value is kept exactly as given.
            Id = id;
            Value = value;
            CredentialStoreId = credentialStoreId;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Gets or sets
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public System.Guid? Id { get; set; }

        /// <summary>
        /// Gets or sets
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets
        /// </summary>
        [JsonProperty(PropertyName = "credentialStoreId")]
        public long? CredentialStoreId { get; set; }

    }
}
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public partial class SessionEventDto
    {
        /// <summary>
        /// Initializes a new instance of the SessionEventDto class.
        /// </summary>
        public SessionEventDto()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the SessionEventDto class.
        /// </summary>
        public SessionEventDto(string type, string eventId, System.DateTime timestamp, System.Collections.Generic.IList<WebhookSessionDto> sessions = default(System.Collections.Generic.IList<WebhookSessionDto>), int? tenantId = default(int?), long? organizationUnitId = default(long?), long? userId = default(long?))
        {
            // Type, eventId and timestamp have no defaults in this constructor, matching the
            // required fields that Validate checks. The JSON names of this shape are PascalCase,
            // unlike the camelCase names of most other shapes here.
            Type = type;
            EventId = eventId;
            // Timestamp is a non-nullable DateTime. Through the parameterless constructor, or when
            // the field is absent from the JSON, it stays DateTime.MinValue rather than null, and
            // Validate does not check it.
            Timestamp = timestamp;
            // Sessions has a private setter, so this constructor and JSON deserialization are the
            // only ways to fill it. The default argument leaves it null, not an empty list.
            Sessions = sessions;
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
        /// Gets or sets Type of the event which triggered the webhook notification
        /// </summary>
        [JsonProperty(PropertyName = "Type")]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets Id of the event
        /// </summary>
        [JsonProperty(PropertyName = "EventId")]
        public string EventId { get; set; }

        /// <summary>
        /// Gets or sets Timestamp of the event
        /// </summary>
        [JsonProperty(PropertyName = "Timestamp")]
        public System.DateTime Timestamp { get; set; }

        /// <summary>
        /// Gets
        /// </summary>
        [JsonProperty(PropertyName = "Sessions")]
        public IList<WebhookSessionDto> Sessions { get; private set; }

        /// <summary>
        /// Gets or sets The tenant to which the notification refers
        /// </summary>
        [JsonProperty(PropertyName = "TenantId")]
        public int? TenantId { get; set; }

        /// <summary>
        /// Gets or sets The service to which the notification refers
        /// </summary>
        [JsonProperty(PropertyName = "OrganizationUnitId")]
        public long? OrganizationUnitId { get; set; }

        /// <summary>
        /// Gets or sets The user to which the notification refers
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
            // Checks run in order and stop at the first failure. If both Type and EventId are
            // null, the exception names Type.
            if (Type == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Type");
            }
            if (EventId == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "EventId");
            }
            if (EventId != null)
            {
                // EventId may hold at most 50 characters: a 50-character id passes and a
                // 51-character id throws MaxLength. Length counts UTF-16 code units, so a
                // character outside the basic plane uses two of the 50.
                if (EventId.Length > 50)
                {
                    throw new ValidationException(ValidationRules.MaxLength, "EventId", 50);
                }
                if (EventId.Length < 0)
                {
                    throw new ValidationException(ValidationRules.MinLength, "EventId", 0);
                }
            }
        }
    }
}
namespace UiPath.Web.Client20_10.Models
{
    using System;

    internal static class SortDirectionEnumExtension
    {
        /// <summary>
        /// A null nullable maps to null text. Otherwise this defers to the non-nullable overload.
        /// </summary>
        internal static string ToSerializedValue(this SortDirection? value)
        {
            return value == null ? null : value.Value.ToSerializedValue();
        }

        /// <summary>
        /// Only Asc and Desc produce text. Any other cast value yields null.
        /// </summary>
        internal static string ToSerializedValue(this SortDirection value)
        {
            switch( value )
            {
                case SortDirection.Asc:
                    return "Asc";
                case SortDirection.Desc:
                    return "Desc";
            }
            return null;
        }

        /// <summary>
        /// Matching is case-sensitive, so "asc" or null gives null. Keep this switch in step with
        /// the one above so values round-trip.
        /// </summary>
        internal static SortDirection? ParseSortDirection(this string value)
        {
            switch( value )
            {
                case "Asc":
                    return SortDirection.Asc;
                case "Desc":
                    return SortDirection.Desc;
            }
            return null;
        }
    }
}
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public partial class SpecificEntityMonitoringFilters
    {
        /// <summary>
        /// Initializes a new instance of the SpecificEntityMonitoringFilters class.
        /// </summary>
        public SpecificEntityMonitoringFilters()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the SpecificEntityMonitoringFilters class.
        /// </summary>
        public SpecificEntityMonitoringFilters(long? entityId = default(long?), bool? includeSubfolders = default(bool?), int? tenantId = default(int?), System.Collections.Generic.IList<long?> organizationUnitIds = default(System.Collections.Generic.IList<long?>), int? timeFrameMinutes = default(int?), System.Collections.Generic.IList<long?> entityIds = default(System.Collections.Generic.IList<long?>))
        {
            EntityId = entityId;
            IncludeSubfolders = includeSubfolders;
            // TenantId and OrganizationUnitIds have private setters, so once the object is built
            // they change only through deserialization.
            TenantId = tenantId;
            OrganizationUnitIds = organizationUnitIds;
            TimeFrameMinutes = timeFrameMinutes;
            EntityIds = entityIds;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Gets or sets
        /// </summary>
        [JsonProperty(PropertyName = "entityId")]
        public long? EntityId { get; set; }

        /// <summary>
        /// Gets or sets
        /// </summary>
        [JsonProperty(PropertyName = "includeSubfolders")]
        public bool? IncludeSubfolders { get; set; }

        /// <summary>
        /// Gets
        /// </summary>
        [JsonProperty(PropertyName = "tenantId")]
        public int? TenantId { get; private set; }

        /// <summary>
        /// Gets
        /// </summary>
        [JsonProperty(PropertyName = "organizationUnitIds")]
        public IList<long?> OrganizationUnitIds { get; private set; }

        /// <summary>
        /// Gets or sets
        /// </summary>
        [JsonProperty(PropertyName = "timeFrameMinutes")]
        public int? TimeFrameMinutes { get; set; }

        /// <summary>
        /// Gets or sets
        /// </summary>
        [JsonProperty(PropertyName = "entityIds")]
        public IList<long?> EntityIds { get; set; }

        /// <summary>
        /// Validate the object.
        /// </summary>
        /// <exception cref="ValidationException">
        /// Thrown if validation fails
        /// </exception>
        public virtual void Validate()
        {
            // A null EntityId passes, because a lifted comparison against null is false. When set
            // it must be at least 1, so 0 or -5 throws InclusiveMinimum.
            if (EntityId < 1 && EntityId != null)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "EntityId", 1);
            }
            if (TenantId > int.MaxValue && TenantId != null)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "TenantId", int.MaxValue);
            }
            // TenantId must be at least 1 when present, and null passes. Its setter is private, so
            // only the constructor or JSON deserialization can give it a value for this check to
            // see.
            if (TenantId < 1 && TenantId != null)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "TenantId", 1);
            }
            // TimeFrameMinutes must lie between 1 and 1440 inclusive when set, and 1440 minutes is
            // one day. For example 1440 passes, 1441 throws InclusiveMaximum and 0 throws
            // InclusiveMinimum; null skips both checks.
            if (TimeFrameMinutes > 1440 && TimeFrameMinutes != null)
            {
                throw new ValidationException(ValidationRules.InclusiveMaximum, "TimeFrameMinutes", 1440);
            }
            if (TimeFrameMinutes < 1 && TimeFrameMinutes != null)
            {
                throw new ValidationException(ValidationRules.InclusiveMinimum, "TimeFrameMinutes", 1);
            }
        }
    }
}
namespace UiPath.Web.Client20_10.Models
{
    using System;

    internal static class StartTenantMoveParametersRoleEnumExtension
    {
        /// <summary>
        /// A null role maps to null text rather than throwing.
        /// </summary>
        internal static string ToSerializedValue(this StartTenantMoveParametersRole? value)
        {
            return value == null ? null : value.Value.ToSerializedValue();
        }

        /// <summary>
        /// Only Source and Target produce text. Any other cast value yields null.
        /// </summary>
        internal static string ToSerializedValue(this StartTenantMoveParametersRole value)
        {
            switch( value )
            {
                case StartTenantMoveParametersRole.Source:
                    return "Source";
                case StartTenantMoveParametersRole.Target:
                    return "Target";
            }
            return null;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "source" gives null. Both switches must list
        /// the same members.
        /// </summary>
        internal static StartTenantMoveParametersRole? ParseStartTenantMoveParametersRole(this string value)
        {
            switch( value )
            {
                case "Source":
                    return StartTenantMoveParametersRole.Source;
                case "Target":
                    return StartTenantMoveParametersRole.Target;
            }
            return null;
        }
    }
}
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public partial class SubmitOperationResultOfExceptionReport
    {
        /// <summary>
        /// Initializes a new instance of the SubmitOperationResultOfExceptionReport
        /// class.
        /// </summary>
        public SubmitOperationResultOfExceptionReport()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the SubmitOperationResultOfExceptionReport
        /// class.
        /// </summary>
        public SubmitOperationResultOfExceptionReport(ExceptionReport submitResult = default(ExceptionReport), bool? isSuccessful = default(bool?), string errorMessage = default(string))
        {
            // IsSuccessful and ErrorMessage have private setters, so callers outside the class fix
            // them here or they come from the server's JSON. SubmitResult stays freely settable.
            SubmitResult = submitResult;
            IsSuccessful = isSuccessful;
            ErrorMessage = errorMessage;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Gets or sets
        /// </summary>
        [JsonProperty(PropertyName = "submitResult")]
        public ExceptionReport SubmitResult { get; set; }

        /// <summary>
        /// Gets
        /// </summary>
        [JsonProperty(PropertyName = "isSuccessful")]
        public bool? IsSuccessful { get; private set; }

        /// <summary>
        /// Gets
        /// </summary>
        [JsonProperty(PropertyName = "errorMessage")]
        public string ErrorMessage { get; private set; }

    }
}
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public partial class SuspendJobDto
    {
        /// <summary>
        /// Initializes a new instance of the SuspendJobDto class.
        /// </summary>
        public SuspendJobDto()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the SuspendJobDto class.
        /// </summary>
        public SuspendJobDto(string robotKey = default(string), System.Guid? jobId = default(System.Guid?), string jobInfo = default(string), System.DateTime? suspendTime = default(System.DateTime?), System.Guid? persistenceInstanceId = default(System.Guid?), int? resumeVersion = default(int?), System.Collections.Generic.IList<ResumeTriggerDto> resumeTriggers = default(System.Collections.Generic.IList<ResumeTriggerDto>), SuspendJobDtoBlobType? blobType = default(SuspendJobDtoBlobType?))
        {
            // No member is validated. Every field may be null, and ResumeTriggers stays null
            // rather than empty when not given.
            RobotKey = robotKey;
            JobId = jobId;
            JobInfo = jobInfo;
            SuspendTime = suspendTime;
            PersistenceInstanceId = persistenceInstanceId;
            ResumeVersion = resumeVersion;
            ResumeTriggers = resumeTriggers;
            BlobType = blobType;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Gets or sets
        /// </summary>
        [JsonProperty(PropertyName = "robotKey")]
        public string RobotKey { get; set; }

        /// <summary>
        /// Gets or sets
        /// </summary>
        [JsonProperty(PropertyName = "jobId")]
        public System.Guid? JobId { get; set; }

        /// <summary>
        /// Gets or sets
        /// </summary>
        [JsonProperty(PropertyName = "jobInfo")]
        public string JobInfo { get; set; }

        /// <summary>
        /// Gets or sets
        /// </summary>
        [JsonProperty(PropertyName = "suspendTime")]
        public System.DateTime? SuspendTime { get; set; }

        /// <summary>
        /// Gets or sets
        /// </summary>
        [JsonProperty(PropertyName = "persistenceInstanceId")]
        public System.Guid? PersistenceInstanceId { get; set; }

        /// <summary>
        /// Gets or sets
        /// </summary>
        [JsonProperty(PropertyName = "resumeVersion")]
        public int? ResumeVersion { get; set; }

        /// <summary>
        /// Gets or sets
        /// </summary>
        [JsonProperty(PropertyName = "resumeTriggers")]
        public IList<ResumeTriggerDto> ResumeTriggers { get; set; }

        /// <summary>
        /// Gets or sets
        /// </summary>
        [JsonProperty(PropertyName = "blobType")]
        public SuspendJobDtoBlobType? BlobType { get; set; }

    }
}
namespace UiPath.Web.Client20_10.Models
{
    using System;

    internal static class SuspendJobDtoBlobTypeEnumExtension
    {
        /// <summary>
        /// A null blob type maps to null text. Otherwise this defers to the non-nullable overload.
        /// </summary>
        internal static string ToSerializedValue(this SuspendJobDtoBlobType? value)
        {
            return value == null ? null : value.Value.ToSerializedValue();
        }

        /// <summary>
        /// None is a named member and serializes to the text "None". It is distinct from a null
        /// value, which gives null text.
        /// </summary>
        internal static string ToSerializedValue(this SuspendJobDtoBlobType value)
        {
            switch( value )
            {
                case SuspendJobDtoBlobType.None:
                    return "None";
                case SuspendJobDtoBlobType.Embedded:
                    return "Embedded";
            }
            return null;
        }

        /// <summary>
        /// Parsing "None" gives the None member, not null. Only unmatched or null input gives null,
        /// and matching is case-sensitive.
        /// </summary>
        internal static SuspendJobDtoBlobType? ParseSuspendJobDtoBlobType(this string value)
        {
            switch( value )
            {
                case "None":
                    return SuspendJobDtoBlobType.None;
                case "Embedded":
                    return SuspendJobDtoBlobType.Embedded;
            }
            return null;
        }
    }
}
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public partial class TableDto
    {
        /// <summary>
        /// Initializes a new instance of the TableDto class.
        /// </summary>
        public TableDto()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the TableDto class.
        /// </summary>
        public TableDto(string name = default(string), string schema = default(string), bool? selfReferencing = default(bool?), bool? hasEntityId = default(bool?), System.Collections.Generic.IList<ColumnDto> columns = default(System.Collections.Generic.IList<ColumnDto>), System.Collections.Generic.IList<AssociationDto> associations = default(System.Collections.Generic.IList<AssociationDto>))
        {
            Name = name;
            Schema = schema;
            SelfReferencing = selfReferencing;
            HasEntityId = hasEntityId;
            // Columns and Associations have private setters, so they are set only here or by
            // deserialization. A null argument leaves each list null.
            Columns = columns;
            Associations = associations;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Gets or sets
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets
        /// </summary>
        [JsonProperty(PropertyName = "schema")]
        public string Schema { get; set; }

        /// <summary>
        /// Gets or sets
        /// </summary>
        [JsonProperty(PropertyName = "selfReferencing")]
        public bool? SelfReferencing { get; set; }

        /// <summary>
        /// Gets or sets
        /// </summary>
        [JsonProperty(PropertyName = "hasEntityId")]
        public bool? HasEntityId { get; set; }

        /// <summary>
        /// Gets
        /// </summary>
        [JsonProperty(PropertyName = "columns")]
        public IList<ColumnDto> Columns { get; private set; }

        /// <summary>
        /// Gets
        /// </summary>
        [JsonProperty(PropertyName = "associations")]
        public IList<AssociationDto> Associations { get; private set; }

    }
}
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using WebhookTaskAssignmentChangedDto = UiPath.Web.Client20_4.Models.WebhookTaskAssignmentChangedDto;

    public partial class TaskAssignmentChangedEventDto
    {
        /// <summary>
        /// Initializes a new instance of the TaskAssignmentChangedEventDto class.
        /// </summary>
        public TaskAssignmentChangedEventDto()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the TaskAssignmentChangedEventDto class.
        /// </summary>
        public TaskAssignmentChangedEventDto(string type, string eventId, System.DateTime timestamp, System.Collections.Generic.IList<WebhookTaskAssignmentChangedDto> tasks = default(System.Collections.Generic.IList<WebhookTaskAssignmentChangedDto>), int? tenantId = default(int?), long? organizationUnitId = default(long?), long? userId = default(long?))
        {
            // Type, eventId and timestamp have no defaults in this constructor, matching the
            // required fields that Validate checks. The JSON names of this shape are PascalCase.
            Type = type;
            EventId = eventId;
            // Timestamp is a non-nullable DateTime. When unset or absent from the JSON it stays
            // DateTime.MinValue, and Validate does not check it.
            Timestamp = timestamp;
            // Tasks has a private setter, so this constructor and JSON deserialization are the
            // only ways to fill it. The default argument leaves it null, not an empty list.
            Tasks = tasks;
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
        /// Gets or sets Type of the event which triggered the webhook notification
        /// </summary>
        [JsonProperty(PropertyName = "Type")]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets Id of the event
        /// </summary>
        [JsonProperty(PropertyName = "EventId")]
        public string EventId { get; set; }

        /// <summary>
        /// Gets or sets Timestamp of the event
        /// </summary>
        [JsonProperty(PropertyName = "Timestamp")]
        public System.DateTime Timestamp { get; set; }

        /// <summary>
        /// Gets
        /// </summary>
        [JsonProperty(PropertyName = "Tasks")]
        public IList<WebhookTaskAssignmentChangedDto> Tasks { get; private set; }

        /// <summary>
        /// Gets or sets The tenant to which the notification refers
        /// </summary>
        [JsonProperty(PropertyName = "TenantId")]
        public int? TenantId { get; set; }

        /// <summary>
        /// Gets or sets The service to which the notification refers
        /// </summary>
        [JsonProperty(PropertyName = "OrganizationUnitId")]
        public long? OrganizationUnitId { get; set; }

        /// <summary>
        /// Gets or sets The user to which the notification refers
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
            // Checks run in order and stop at the first failure. If both Type and EventId are
            // null, the exception names Type.
            if (Type == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "Type");
            }
            if (EventId == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "EventId");
            }
            if (EventId != null)
            {
                // The same 50-character limit as on session events applies: 50 passes, 51 throws
                // MaxLength. Length counts UTF-16 code units.
                if (EventId.Length > 50)
                {
                    throw new ValidationException(ValidationRules.MaxLength, "EventId", 50);
                }
                if (EventId.Length < 0)
                {
                    throw new ValidationException(ValidationRules.MinLength, "EventId", 0);
                }
            }
        }
    }
}
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public partial class TaskAssignmentErrorResponse
    {
        /// <summary>
        /// Initializes a new instance of the TaskAssignmentErrorResponse class.
        /// </summary>
        public TaskAssignmentErrorResponse()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the TaskAssignmentErrorResponse class.
        /// </summary>
        public TaskAssignmentErrorResponse(long? taskId = default(long?), long? userId = default(long?), int? errorCode = default(int?), string errorMessage = default(string), string userNameOrEmail = default(string))
        {
            // The JSON names of this shape are PascalCase, unlike the camelCase names of most
            // other shapes here. No property is validated, so every field may arrive null.
            TaskId = taskId;
            UserId = userId;
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
            UserNameOrEmail = userNameOrEmail;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Gets or sets
        /// </summary>
        [JsonProperty(PropertyName = "TaskId")]
        public long? TaskId { get; set; }

        /// <summary>
        /// Gets or sets
        /// </summary>
        [JsonProperty(PropertyName = "UserId")]
        public long? UserId { get; set; }

        /// <summary>
        /// Gets or sets
        /// </summary>
        [JsonProperty(PropertyName = "ErrorCode")]
        public int? ErrorCode { get; set; }

        /// <summary>
        /// Gets or sets
        /// </summary>
        [JsonProperty(PropertyName = "ErrorMessage")]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Gets or sets
        /// </summary>
        [JsonProperty(PropertyName = "UserNameOrEmail")]
        public string UserNameOrEmail { get; set; }

    }
}
