using Newtonsoft.Json;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands
{
    /// <summary>
    /// Re-runs the chosen data variations.
    /// </summary>
    public class CreateReExecution : CommandBase
    {
        /// <summary>
        /// All the information about the data variations we want to re-execute 
        /// </summary>
        [JsonProperty("testCaseExecutions")]
        public IEnumerable<TestCaseExecution> TestCaseExecutions { get; set; }

        /// <summary>
        /// When false, ExecutionOrder values in TestCaseExecutions are not enforced.
        /// </summary>
        [JsonProperty("enforceExecutionOrder")]
        public bool EnforceExecutionOrder { get; set; } = false;

    }
}
