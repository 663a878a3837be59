/*
 * Command carrying only the id of the test case to unlink.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UnlinkTestCase : CommandBase
{
    [JsonProperty]
    public Guid Id { get; set; }
}
