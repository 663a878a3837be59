/*
 * Command setting the external key and link recorded for one connector defect, given by id.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateConnectorDefect : CommandBase
{
    public Guid Id { get; set; }
    public string ExternalKey { get; set; }
    public string ExternalLink { get; set; }
}
