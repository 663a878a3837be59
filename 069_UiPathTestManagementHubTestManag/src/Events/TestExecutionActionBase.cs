/*
 * Base event for test execution actions, carrying the execution and project IDs and the results
 * per test case. The finished and result-overridden events extend it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events
{
    public class TestExecutionActionBase : EventBase
    {
        [JsonProperty]
        public Guid Id { get; set; }

        [JsonProperty]
        public Guid ProjectId { get; set; }

        /// <summary>
        /// One TestCaseResultDto per test case; null when the JSON omits it.
        /// </summary>
        [JsonProperty]
        public IEnumerable<TestCaseResultDto> TestCaseResults { get; set; }
    }
}
