/*
 * Event with a test execution's current name, description, status, source, start and finish times
 * and execution type, plus its project, tenant, creator and run number.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events
{
    public class TestExecutionUpdated : EventBase
    {
        [JsonProperty]
        public Guid Id { get; set; }

        [JsonProperty]
        public string Name { get; set; }

        [JsonProperty]
        public string Description { get; set; }

        [JsonProperty]
        public TestExecutionStatus Status { get; set; }

        [JsonProperty]
        public Source Source { get; set; }

        /// <summary>
        /// Nullable here, unlike on the finished event, so an update can carry an execution that
        /// has no times yet.
        /// </summary>
        [JsonProperty]
        public DateTime? ExecutionStart { get; set; }

        [JsonProperty]
        public DateTime? ExecutionFinished { get; set; }

        [JsonProperty]
        public ExecutionType ExecutionType { get; set; }

        [JsonProperty]
        public Guid ProjectId { get; set; }

        /// <summary>
        /// Nullable, so the event can carry an execution with no recorded creator.
        /// </summary>
        [JsonProperty]
        public Guid? CreatedBy { get; set; }

        [JsonProperty]
        public Guid TenantId { get; set; }

        /// <summary>
        /// Reads as 0 when the JSON omits it.
        /// </summary>
        [JsonProperty]
        public int RunId { get; set; }
    }
}
