/*
 * Holds a task as read back in JSON with PascalCase keys, combining its status and completion
 * flag, descriptive metadata, the ids of related users and the organization unit, and the assigned
 * user as a nested UserLoginInfoDto. There is no Validate method, so every field may be null and
 * nothing is checked on this side. The status and metadata enums convert to strings through the
 * matching EnumExtension classes.
 */
namespace UiPath.Web.Client20_10.Models
{
    using global::UiPath.Web.Client20_10.Models;
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public class TaskDto
    {
        public TaskDto()
        {
        }

        /// <summary>
        /// All fifteen parameters default to null, so a caller sets only the fields it has.
        /// </summary>
        public TaskDto(TaskDtoStatus? status = default(TaskDtoStatus?), UserLoginInfoDto assignedToUser = default(UserLoginInfoDto), string taskCatalogName = default(string), System.Nullable<bool> isCompleted = default(System.Nullable<bool>), string title = default(string), TaskMetadataDtoType? type = default(TaskMetadataDtoType?), TaskMetadataDtoPriority? priority = default(TaskMetadataDtoPriority?), System.Nullable<long> assignedToUserId = default(System.Nullable<long>), System.Nullable<long> creatorUserId = default(System.Nullable<long>), System.Nullable<long> lastModifierUserId = default(System.Nullable<long>), System.Nullable<System.DateTime> creationTime = default(System.Nullable<System.DateTime>), System.Nullable<System.DateTime> lastModificationTime = default(System.Nullable<System.DateTime>), System.Nullable<long> organizationUnitId = default(System.Nullable<long>), string externalTag = default(string), System.Nullable<long> id = default(System.Nullable<long>))
        {
            Status = status;
            AssignedToUser = assignedToUser;
            TaskCatalogName = taskCatalogName;
            IsCompleted = isCompleted;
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
        /// Uses TaskDtoStatus, an enum separate from TaskDataDtoStatus even though both extension
        /// classes map the same three names.
        /// </summary>
        [JsonProperty(PropertyName = "Status")]
        public TaskDtoStatus? Status { get; set; }

        /// <summary>
        /// Both the nested user and the plain AssignedToUserId are kept; nothing here keeps them in
        /// step, so either may be null while the other is set.
        /// </summary>
        [JsonProperty(PropertyName = "AssignedToUser")]
        public UserLoginInfoDto AssignedToUser { get; set; }

        [JsonProperty(PropertyName = "TaskCatalogName")]
        public string TaskCatalogName { get; set; }

        /// <summary>
        /// Stored apart from Status; this class does not derive one from the other.
        /// </summary>
        [JsonProperty(PropertyName = "IsCompleted")]
        public System.Nullable<bool> IsCompleted { get; set; }

        [JsonProperty(PropertyName = "Title")]
        public string Title { get; set; }

        /// <summary>
        /// Type and Priority reuse the TaskMetadataDto enums, the same types TaskDataDto uses.
        /// </summary>
        [JsonProperty(PropertyName = "Type")]
        public TaskMetadataDtoType? Type { get; set; }

        [JsonProperty(PropertyName = "Priority")]
        public TaskMetadataDtoPriority? Priority { get; set; }

        [JsonProperty(PropertyName = "AssignedToUserId")]
        public System.Nullable<long> AssignedToUserId { get; set; }

        [JsonProperty(PropertyName = "CreatorUserId")]
        public System.Nullable<long> CreatorUserId { get; set; }

        [JsonProperty(PropertyName = "LastModifierUserId")]
        public System.Nullable<long> LastModifierUserId { get; set; }

        /// <summary>
        /// Nullable, and left null when the key is absent.
        /// </summary>
        [JsonProperty(PropertyName = "CreationTime")]
        public System.Nullable<System.DateTime> CreationTime { get; set; }

        [JsonProperty(PropertyName = "LastModificationTime")]
        public System.Nullable<System.DateTime> LastModificationTime { get; set; }

        [JsonProperty(PropertyName = "OrganizationUnitId")]
        public System.Nullable<long> OrganizationUnitId { get; set; }

        [JsonProperty(PropertyName = "ExternalTag")]
        public string ExternalTag { get; set; }

        [JsonProperty(PropertyName = "Id")]
        public System.Nullable<long> Id { get; set; }
    }
}
