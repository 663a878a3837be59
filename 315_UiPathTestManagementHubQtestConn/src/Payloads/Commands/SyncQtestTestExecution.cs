/*
 * Command to sync one hub test execution to qTest, identified by its hub execution and project
 * ids.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;

public class SyncQtestTestExecution : CommandBase
{
    [JsonProperty("tmTestExecutionId")]
    public Guid TmTestExecutionId { get; set; }

    [JsonProperty("tmProjectId")]
    public Guid TmProjectId { get; set; }
}
