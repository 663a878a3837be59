/*
 * Extends the execution action event with the finish time, start time and final status.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events
{
    public class TestExecutionFinished : TestExecutionActionBase
    {
        /// <summary>
        /// Non-nullable, unlike on the created and updated events, so a missing value reads as
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty]
        public DateTime ExecutionFinished { get; set; }

        [JsonProperty]
        public DateTime ExecutionStart { get; set; }

        [JsonProperty]
        public TestExecutionStatus Status { get; set; }
    }
}
