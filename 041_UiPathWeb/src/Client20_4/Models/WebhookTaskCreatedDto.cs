/*
 * Carries the payload of a task-created webhook as an immutable object and maps its Priority and
 * Status enums to and from wire strings. Json.NET binds each property by the name in its
 * JsonProperty attribute, which lets it use the private setters, while code builds instances
 * through the optional-argument constructor. The two internal extension classes each pair a
 * ToSerializedValue method with a Parse method over the same case strings, so a listed member
 * survives a round trip. Unknown enum values and unknown or null strings map to null rather than
 * throwing.
 */
namespace UiPath.Web.Client20_4.Models {
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;


    /// <summary>
    /// A representation of the WebhookTaskCreatedDto.
    /// </summary>
    public class WebhookTaskCreatedDto
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WebhookTaskCreatedDto"/> class.
        /// </summary>
        public WebhookTaskCreatedDto() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="WebhookTaskCreatedDto"/> class.
        /// </summary>
        public WebhookTaskCreatedDto(string title = default(string), WebhookTaskCreatedDtoType? type = default(WebhookTaskCreatedDtoType?), WebhookTaskCreatedDtoPriority? priority = default(WebhookTaskCreatedDtoPriority?), WebhookTaskCreatedDtoStatus? status = default(WebhookTaskCreatedDtoStatus?), System.DateTime? creationTime = default(System.DateTime?), string taskCatalogName = default(string), long? id = default(long?), long? organizationUnitId = default(long?))
        {
            // The eight arguments are copied without checks, and any left out stay null; for
            // example, setting only title and priority leaves the other six properties null.
            Title = title;
            Type = type;
            Priority = priority;
            Status = status;
            CreationTime = creationTime;
            TaskCatalogName = taskCatalogName;
            Id = id;
            // No assignee fields are accepted here, so this payload holds only the task's own
            // details and its OrganizationUnitId.
            OrganizationUnitId = organizationUnitId;
        }

        /// <summary>
        /// Gets the Title property.
        /// </summary>
        [JsonProperty(PropertyName = "Title")]
        public string Title { get; private set; }

        /// <summary>
        /// Gets the Type property.
        /// </summary>
        [JsonProperty(PropertyName = "Type")]
        public WebhookTaskCreatedDtoType? Type { get; private set; }

        /// <summary>
        /// Gets the Priority property.
        /// </summary>
        [JsonProperty(PropertyName = "Priority")]
        public WebhookTaskCreatedDtoPriority? Priority { get; private set; }

        /// <summary>
        /// Gets the Status property.
        /// </summary>
        [JsonProperty(PropertyName = "Status")]
        public WebhookTaskCreatedDtoStatus? Status { get; private set; }

        /// <summary>
        /// Gets the CreationTime property.
        /// </summary>
        [JsonProperty(PropertyName = "CreationTime")]
        public System.DateTime? CreationTime { get; private set; }

        /// <summary>
        /// Gets the TaskCatalogName property.
        /// </summary>
        [JsonProperty(PropertyName = "TaskCatalogName")]
        public string TaskCatalogName { get; private set; }

        /// <summary>
        /// Gets the Id property.
        /// </summary>
        [JsonProperty(PropertyName = "Id")]
        public long? Id { get; private set; }

        /// <summary>
        /// Gets the OrganizationUnitId property.
        /// </summary>
        [JsonProperty(PropertyName = "OrganizationUnitId")]
        public long? OrganizationUnitId { get; private set; }
    }

    /// <summary>
    /// Maps Priority members to identical strings and back; for example, High becomes "High".
    /// </summary>
    internal static class WebhookTaskCreatedDtoPriorityEnumExtension
    {
        /// <summary>
        /// Null stays null; any value is passed to the non-nullable overload, which .Value selects
        /// so there is no recursion.
        /// </summary>
        internal static string ToSerializedValue(this WebhookTaskCreatedDtoPriority? value)
        {
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this WebhookTaskCreatedDtoPriority value)
        {
            switch (value)
            {
                case WebhookTaskCreatedDtoPriority.Low:
                {
                        return @"Low";
                    }
                case WebhookTaskCreatedDtoPriority.Medium:
                {
                        return @"Medium";
                    }
                case WebhookTaskCreatedDtoPriority.High:
                {
                        return @"High";
                    }
                case WebhookTaskCreatedDtoPriority.Critical:
                {
                        return @"Critical";
                    }
            }

            // Numeric values that match no case, such as an integer cast to the enum, produce
            // null.
            return null;
        }

        /// <summary>
        /// Comparison is exact and case-sensitive: "Medium" yields Medium, while "medium" or null
        /// yields null.
        /// </summary>
        internal static WebhookTaskCreatedDtoPriority? ParseWebhookTaskCreatedDtoPriority(this string value)
        {
            switch (value)
            {
                case @"Low":
                {
                        return WebhookTaskCreatedDtoPriority.Low;
                    }

                case @"Medium":
                {
                        return WebhookTaskCreatedDtoPriority.Medium;
                    }

                case @"High":
                {
                        return WebhookTaskCreatedDtoPriority.High;
                    }

                case @"Critical":
                {
                        return WebhookTaskCreatedDtoPriority.Critical;
                    }
            }

            return null;
        }
    }

    /// <summary>
    /// Gives the same two-way mapping for Status over the Unassigned, Pending and Completed cases.
    /// </summary>
    internal static class WebhookTaskCreatedDtoStatusEnumExtension
    {
        /// <summary>
        /// Null passes through untouched.
        /// </summary>
        internal static string ToSerializedValue(this WebhookTaskCreatedDtoStatus? value)
        {
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this WebhookTaskCreatedDtoStatus value)
        {
            switch (value)
            {
                case WebhookTaskCreatedDtoStatus.Unassigned:
                {
                        return @"Unassigned";
                    }
                case WebhookTaskCreatedDtoStatus.Pending:
                {
                        return @"Pending";
                    }
                case WebhookTaskCreatedDtoStatus.Completed:
                {
                        return @"Completed";
                    }
            }

            // Unlisted values serialize as null.
            return null;
        }

        /// <summary>
        /// Unknown or null text returns null, so callers must check HasValue before using the
        /// result.
        /// </summary>
        internal static WebhookTaskCreatedDtoStatus? ParseWebhookTaskCreatedDtoStatus(this string value)
        {
            switch (value)
            {
                case @"Unassigned":
                {
                        return WebhookTaskCreatedDtoStatus.Unassigned;
                    }

                case @"Pending":
                {
                        return WebhookTaskCreatedDtoStatus.Pending;
                    }

                case @"Completed":
                {
                        return WebhookTaskCreatedDtoStatus.Completed;
                    }
            }

            return null;
        }
    }
}
