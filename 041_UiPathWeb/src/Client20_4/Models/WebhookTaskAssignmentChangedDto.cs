/*
 * Carries the payload of a task-assignment-changed webhook as an immutable object and converts its
 * three enum fields to and from their wire strings. Json.NET reads and writes each property under
 * the name in its JsonProperty attribute, and that attribute also lets it use the private setters.
 * Code can instead build an instance through the optional-argument constructor. The three internal
 * extension classes each pair a ToSerializedValue method with a Parse method over the same case
 * strings, so a listed member that is written out and read back comes back unchanged. Anything
 * outside those cases maps to null in either direction rather than throwing.
 */
namespace UiPath.Web.Client20_4.Models {
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;


    /// <summary>
    /// A representation of the WebhookTaskAssignmentChangedDto.
    /// </summary>
    public class WebhookTaskAssignmentChangedDto
    {
        /// <summary>
        /// Initializes a new instance of the <see
        /// cref="WebhookTaskAssignmentChangedDto"/> class.
        /// </summary>
        public WebhookTaskAssignmentChangedDto() { }

        /// <summary>
        /// Initializes a new instance of the <see
        /// cref="WebhookTaskAssignmentChangedDto"/> class.
        /// </summary>
        public WebhookTaskAssignmentChangedDto(string title = default(string), WebhookTaskAssignmentChangedDtoType? type = default(WebhookTaskAssignmentChangedDtoType?), WebhookTaskAssignmentChangedDtoPriority? priority = default(WebhookTaskAssignmentChangedDtoPriority?), WebhookTaskAssignmentChangedDtoStatus? status = default(WebhookTaskAssignmentChangedDtoStatus?), System.DateTime? creationTime = default(System.DateTime?), string taskCatalogName = default(string), long? id = default(long?), long? organizationUnitId = default(long?), long? assignedToUserId = default(long?), long? assignedToUserIdOldValue = default(long?))
        {
            // Every argument is copied straight to its property with no validation, so any
            // argument left out stays null; for example, new
            // WebhookTaskAssignmentChangedDto(title: "Invoice") yields a Title with all nine other
            // properties null. Because the setters are private, these values cannot be changed
            // afterwards from outside the class.
            Title = title;
            Type = type;
            Priority = priority;
            Status = status;
            CreationTime = creationTime;
            TaskCatalogName = taskCatalogName;
            Id = id;
            OrganizationUnitId = organizationUnitId;
            // The current and old assignee ids are stored independently; nothing here checks that
            // they differ or that either one is present.
            AssignedToUserId = assignedToUserId;
            AssignedToUserIdOldValue = assignedToUserIdOldValue;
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
        public WebhookTaskAssignmentChangedDtoType? Type { get; private set; }

        /// <summary>
        /// Gets the Priority property.
        /// </summary>
        [JsonProperty(PropertyName = "Priority")]
        public WebhookTaskAssignmentChangedDtoPriority? Priority { get; private set; }

        /// <summary>
        /// Gets the Status property.
        /// </summary>
        [JsonProperty(PropertyName = "Status")]
        public WebhookTaskAssignmentChangedDtoStatus? Status { get; private set; }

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

        /// <summary>
        /// Gets the AssignedToUserId property.
        /// </summary>
        [JsonProperty(PropertyName = "AssignedToUserId")]
        public long? AssignedToUserId { get; private set; }

        /// <summary>
        /// Gets the AssignedToUserIdOldValue property.
        /// </summary>
        [JsonProperty(PropertyName = "AssignedToUserIdOldValue")]
        public long? AssignedToUserIdOldValue { get; private set; }
    }

    /// <summary>
    /// Converts Priority values to and from the exact strings used on the wire.
    /// </summary>
    internal static class WebhookTaskAssignmentChangedDtoPriorityEnumExtension
    {
        /// <summary>
        /// Passes null through unchanged, so an absent priority stays absent instead of becoming a
        /// string.
        /// </summary>
        internal static string ToSerializedValue(this WebhookTaskAssignmentChangedDtoPriority? value)
        {
            // value.Value has the non-nullable type, so this call resolves to the overload below
            // rather than calling itself again.
            return value == null ? null : value.Value.ToSerializedValue();
        }

        /// <summary>
        /// Each listed member maps to a string spelled the same as the member; for example, Medium
        /// becomes "Medium".
        /// </summary>
        internal static string ToSerializedValue(this WebhookTaskAssignmentChangedDtoPriority value)
        {
            switch (value)
            {
                case WebhookTaskAssignmentChangedDtoPriority.Low:
                {
                        return @"Low";
                    }
                case WebhookTaskAssignmentChangedDtoPriority.Medium:
                {
                        return @"Medium";
                    }
                case WebhookTaskAssignmentChangedDtoPriority.High:
                {
                        return @"High";
                    }
                case WebhookTaskAssignmentChangedDtoPriority.Critical:
                {
                        return @"Critical";
                    }
            }

            // An integer cast to the enum that matches none of the cases falls through to here, so
            // the caller gets null rather than an exception or a numeric string.
            return null;
        }

        /// <summary>
        /// Works as the inverse of ToSerializedValue. Matching is ordinal and case-sensitive, so
        /// "High" returns High, while "high" or " High" returns null.
        /// </summary>
        internal static WebhookTaskAssignmentChangedDtoPriority? ParseWebhookTaskAssignmentChangedDtoPriority(this string value)
        {
            switch (value)
            {
                case @"Low":
                {
                        return WebhookTaskAssignmentChangedDtoPriority.Low;
                    }

                case @"Medium":
                {
                        return WebhookTaskAssignmentChangedDtoPriority.Medium;
                    }

                case @"High":
                {
                        return WebhookTaskAssignmentChangedDtoPriority.High;
                    }

                case @"Critical":
                {
                        return WebhookTaskAssignmentChangedDtoPriority.Critical;
                    }
            }

            // A null input matches no case and also reaches this line, so unknown text and missing
            // text both come back as null.
            return null;
        }
    }

    /// <summary>
    /// Gives the same two-way mapping for Status, with three cases and null for anything else.
    /// </summary>
    internal static class WebhookTaskAssignmentChangedDtoStatusEnumExtension
    {
        internal static string ToSerializedValue(this WebhookTaskAssignmentChangedDtoStatus? value)
        {
            return value == null ? null : value.Value.ToSerializedValue();
        }

        /// <summary>
        /// For example, Pending becomes "Pending", and reading "Pending" back with the parser below
        /// returns Pending.
        /// </summary>
        internal static string ToSerializedValue(this WebhookTaskAssignmentChangedDtoStatus value)
        {
            switch (value)
            {
                case WebhookTaskAssignmentChangedDtoStatus.Unassigned:
                {
                        return @"Unassigned";
                    }
                case WebhookTaskAssignmentChangedDtoStatus.Pending:
                {
                        return @"Pending";
                    }
                case WebhookTaskAssignmentChangedDtoStatus.Completed:
                {
                        return @"Completed";
                    }
            }

            // Numeric values that match no case end here and serialize as null.
            return null;
        }

        /// <summary>
        /// Comparison is exact, so "completed" in lower case is not recognised and yields null.
        /// </summary>
        internal static WebhookTaskAssignmentChangedDtoStatus? ParseWebhookTaskAssignmentChangedDtoStatus(this string value)
        {
            switch (value)
            {
                case @"Unassigned":
                {
                        return WebhookTaskAssignmentChangedDtoStatus.Unassigned;
                    }

                case @"Pending":
                {
                        return WebhookTaskAssignmentChangedDtoStatus.Pending;
                    }

                case @"Completed":
                {
                        return WebhookTaskAssignmentChangedDtoStatus.Completed;
                    }
            }

            return null;
        }
    }

    /// <summary>
    /// Gives the same mapping for the task Type field, where each case string repeats the member
    /// name in full, such as "DocumentValidationTask".
    /// </summary>
    internal static class WebhookTaskAssignmentChangedDtoTypeEnumExtension
    {
        /// <summary>
        /// Returns null for null and hands any non-null value to the overload below.
        /// </summary>
        internal static string ToSerializedValue(this WebhookTaskAssignmentChangedDtoType? value)
        {
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this WebhookTaskAssignmentChangedDtoType value)
        {
            switch (value)
            {
                case WebhookTaskAssignmentChangedDtoType.DocumentValidationTask:
                {
                        return @"DocumentValidationTask";
                    }
                case WebhookTaskAssignmentChangedDtoType.ExternalTask:
                {
                        return @"ExternalTask";
                    }
                case WebhookTaskAssignmentChangedDtoType.FormTask:
                {
                        return @"FormTask";
                    }
            }

            // Values outside the three cases serialize as null.
            return null;
        }

        /// <summary>
        /// Returns null for unknown or null text, so callers must check HasValue before using the
        /// result.
        /// </summary>
        internal static WebhookTaskAssignmentChangedDtoType? ParseWebhookTaskAssignmentChangedDtoType(this string value)
        {
            switch (value)
            {
                case @"DocumentValidationTask":
                {
                        return WebhookTaskAssignmentChangedDtoType.DocumentValidationTask;
                    }

                case @"ExternalTask":
                {
                        return WebhookTaskAssignmentChangedDtoType.ExternalTask;
                    }

                case @"FormTask":
                {
                        return WebhookTaskAssignmentChangedDtoType.FormTask;
                    }
            }

            return null;
        }
    }
}
