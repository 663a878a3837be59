/*
 * Carries the payload of a task-completed webhook as an immutable object and maps its Priority and
 * Status enums to and from wire strings. Json.NET reads and writes each property under the name in
 * its JsonProperty attribute, which also lets it set the private setters. The optional-argument
 * constructor is the way to build an instance in code. Action is a plain string, so any text is
 * kept as given with no mapping step. Unknown enum values and unknown strings both map to null
 * rather than throwing.
 */
namespace UiPath.Web.Client20_4.Models {
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;


    /// <summary>
    /// A representation of the WebhookTaskCompletedDto.
    /// </summary>
    public class WebhookTaskCompletedDto
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WebhookTaskCompletedDto"/>
        /// class.
        /// </summary>
        public WebhookTaskCompletedDto() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="WebhookTaskCompletedDto"/>
        /// class.
        /// </summary>
        public WebhookTaskCompletedDto(string title = default(string), WebhookTaskCompletedDtoType? type = default(WebhookTaskCompletedDtoType?), WebhookTaskCompletedDtoPriority? priority = default(WebhookTaskCompletedDtoPriority?), WebhookTaskCompletedDtoStatus? status = default(WebhookTaskCompletedDtoStatus?), System.DateTime? creationTime = default(System.DateTime?), string taskCatalogName = default(string), long? id = default(long?), long? organizationUnitId = default(long?), long? assignedToUserId = default(long?), string action = default(string))
        {
            // Each argument goes straight to its property without checks, and omitted arguments
            // stay null; for example, passing only id: 42 leaves the other nine properties null.
            // Private setters keep the values fixed after construction for code outside the class.
            Title = title;
            Type = type;
            Priority = priority;
            Status = status;
            CreationTime = creationTime;
            TaskCatalogName = taskCatalogName;
            Id = id;
            OrganizationUnitId = organizationUnitId;
            AssignedToUserId = assignedToUserId;
            // Action is stored as received; unlike Status, it is not limited here to a fixed set
            // of values.
            Action = action;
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
        public WebhookTaskCompletedDtoType? Type { get; private set; }

        /// <summary>
        /// Gets the Priority property.
        /// </summary>
        [JsonProperty(PropertyName = "Priority")]
        public WebhookTaskCompletedDtoPriority? Priority { get; private set; }

        /// <summary>
        /// Gets the Status property.
        /// </summary>
        [JsonProperty(PropertyName = "Status")]
        public WebhookTaskCompletedDtoStatus? Status { get; private set; }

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
        /// Gets the Action property.
        /// </summary>
        [JsonProperty(PropertyName = "Action")]
        public string Action { get; private set; }
    }

    /// <summary>
    /// Maps between Priority members and strings spelled the same, such as "Critical", in both
    /// directions.
    /// </summary>
    internal static class WebhookTaskCompletedDtoPriorityEnumExtension
    {
        /// <summary>
        /// Keeps null as null and hands any value to the non-nullable overload, which .Value
        /// selects so the method does not call itself.
        /// </summary>
        internal static string ToSerializedValue(this WebhookTaskCompletedDtoPriority? value)
        {
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this WebhookTaskCompletedDtoPriority value)
        {
            switch (value)
            {
                case WebhookTaskCompletedDtoPriority.Low:
                {
                        return @"Low";
                    }
                case WebhookTaskCompletedDtoPriority.Medium:
                {
                        return @"Medium";
                    }
                case WebhookTaskCompletedDtoPriority.High:
                {
                        return @"High";
                    }
                case WebhookTaskCompletedDtoPriority.Critical:
                {
                        return @"Critical";
                    }
            }

            // A numeric value that matches none of the cases, such as an integer cast to the enum,
            // serializes as null.
            return null;
        }

        /// <summary>
        /// Matches exact, case-sensitive text: "Low" gives Low, while "LOW" or null falls through
        /// and returns null.
        /// </summary>
        internal static WebhookTaskCompletedDtoPriority? ParseWebhookTaskCompletedDtoPriority(this string value)
        {
            switch (value)
            {
                case @"Low":
                {
                        return WebhookTaskCompletedDtoPriority.Low;
                    }

                case @"Medium":
                {
                        return WebhookTaskCompletedDtoPriority.Medium;
                    }

                case @"High":
                {
                        return WebhookTaskCompletedDtoPriority.High;
                    }

                case @"Critical":
                {
                        return WebhookTaskCompletedDtoPriority.Critical;
                    }
            }

            return null;
        }
    }

    /// <summary>
    /// Gives the same mapping for Status. A listed member written with ToSerializedValue and read
    /// back with the parser returns the same member; for example, Completed becomes "Completed" and
    /// turns back into Completed.
    /// </summary>
    internal static class WebhookTaskCompletedDtoStatusEnumExtension
    {
        /// <summary>
        /// Null passes through as null.
        /// </summary>
        internal static string ToSerializedValue(this WebhookTaskCompletedDtoStatus? value)
        {
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this WebhookTaskCompletedDtoStatus value)
        {
            switch (value)
            {
                case WebhookTaskCompletedDtoStatus.Unassigned:
                {
                        return @"Unassigned";
                    }
                case WebhookTaskCompletedDtoStatus.Pending:
                {
                        return @"Pending";
                    }
                case WebhookTaskCompletedDtoStatus.Completed:
                {
                        return @"Completed";
                    }
            }

            // Values outside the three cases end here as null.
            return null;
        }

        /// <summary>
        /// Null or unrecognised text, including a different letter case, returns null, so callers
        /// must test HasValue.
        /// </summary>
        internal static WebhookTaskCompletedDtoStatus? ParseWebhookTaskCompletedDtoStatus(this string value)
        {
            switch (value)
            {
                case @"Unassigned":
                {
                        return WebhookTaskCompletedDtoStatus.Unassigned;
                    }

                case @"Pending":
                {
                        return WebhookTaskCompletedDtoStatus.Pending;
                    }

                case @"Completed":
                {
                        return WebhookTaskCompletedDtoStatus.Completed;
                    }
            }

            return null;
        }
    }
}
