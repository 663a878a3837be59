/*
 * Holds a task together with its saved data and action as read back in JSON, with lowercase keys
 * such as "status", "data" and "assignedToUserId". There is no Validate method, so every field may
 * be null and no limits are checked on this side. Status uses its own TaskDataDtoStatus enum,
 * while type and priority share the TaskMetadataDto enums with TaskDto.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;

    public class TaskDataDto
    {
        public TaskDataDto()
        {
        }

        /// <summary>
        /// Every parameter is optional and defaults to null, the same as the parameterless
        /// constructor for any field left out.
        /// </summary>
        public TaskDataDto(TaskDataDtoStatus? status = default(TaskDataDtoStatus?), object data = default(object), string action = default(string), string title = default(string), TaskMetadataDtoType? type = default(TaskMetadataDtoType?), TaskMetadataDtoPriority? priority = default(TaskMetadataDtoPriority?), System.Nullable<long> assignedToUserId = default(System.Nullable<long>), System.Nullable<long> creatorUserId = default(System.Nullable<long>), System.Nullable<long> lastModifierUserId = default(System.Nullable<long>), System.Nullable<System.DateTime> creationTime = default(System.Nullable<System.DateTime>), System.Nullable<System.DateTime> lastModificationTime = default(System.Nullable<System.DateTime>), System.Nullable<long> organizationUnitId = default(System.Nullable<long>), string externalTag = default(string), System.Nullable<long> id = default(System.Nullable<long>))
        {
            Status = status;
            Data = data;
            Action = action;
            Title = title;
            Type = type;
            Priority = priority;
            AssignedToUserId = assignedToUserId;
            CreatorUserId = creatorUserId;
            LastModifierUserId = lastModifierUserId;
            CreationTime = creationTime;
            LastModificationTime = lastModificationTime;
            OrganizationUnitId = organizationUnitId;
            ExternalTag = externalTag;
            Id = id;
        }

        /// <summary>
        /// Converts to and from the strings "Unassigned", "Pending" and "Completed" through
        /// TaskDataDtoStatusEnumExtension.
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public TaskDataDtoStatus? Status { get; set; }

        /// <summary>
        /// Untyped payload: whatever the JSON holds under "data" is kept as a plain object, with no
        /// schema applied by this class.
        /// </summary>
        [JsonProperty(PropertyName = "data")]
        public object Data { get; set; }

        [JsonProperty(PropertyName = "action")]
        public string Action { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "type")]
        public TaskMetadataDtoType? Type { get; set; }

        [JsonProperty(PropertyName = "priority")]
        public TaskMetadataDtoPriority? Priority { get; set; }

        /// <summary>
        /// The assignee, creator and last modifier appear only as numeric ids; this class holds no
        /// user details for them.
        /// </summary>
        [JsonProperty(PropertyName = "assignedToUserId")]
        public System.Nullable<long> AssignedToUserId { get; set; }

        [JsonProperty(PropertyName = "creatorUserId")]
        public System.Nullable<long> CreatorUserId { get; set; }

        [JsonProperty(PropertyName = "lastModifierUserId")]
        public System.Nullable<long> LastModifierUserId { get; set; }

        /// <summary>
        /// Both timestamps are nullable and stay null when the JSON omits them.
        /// </summary>
        [JsonProperty(PropertyName = "creationTime")]
        public System.Nullable<System.DateTime> CreationTime { get; set; }

        [JsonProperty(PropertyName = "lastModificationTime")]
        public System.Nullable<System.DateTime> LastModificationTime { get; set; }

        [JsonProperty(PropertyName = "organizationUnitId")]
        public System.Nullable<long> OrganizationUnitId { get; set; }

        [JsonProperty(PropertyName = "externalTag")]
        public string ExternalTag { get; set; }

        [JsonProperty(PropertyName = "id")]
        public System.Nullable<long> Id { get; set; }
    }
}
