/*
 * Test execution identified by GUID and project, with a version that JsonIgnore keeps out of JSON.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class TestExecutionDto
    {
        public Guid Id { get; set; }
        public Guid ProjectId { get; set; }
        [JsonIgnore]
        public byte[] Version { get; set; }
    }
}
