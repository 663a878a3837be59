/*
 * Command setting a project's time zone, given as a string, by project id.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateProjectSetting : CommandBase
{
    public Guid ProjectId { get; set; }
    public string ProjectTimeZone { get; set; }
}
