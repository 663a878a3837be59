/*
 * Command that links a qTest test case, by int id, to a hub test case and project under one
 * connection.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;

public class CreateQtestTestCase : UiPath.TestManagementHub.Common.Messaging.CommandBase
{
    [JsonProperty]
    public Guid ConnectionId { get; set; }

    [JsonProperty]
    public int QtestId { get; set; }

    [JsonProperty]
    public Guid TmTestCaseId { get; set; }

    [JsonProperty]
    public Guid TmProjectId { get; set; }
}
