/*
 * Entity command updating a test case by id: its version, its input parameters as a string, an
 * optional automation id, its container and a flag allowing external entities.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateTestCase : BaseEntityCommand
{
    public Guid Id { get; set; }
    public string Version { get; set; }
    public string InputParams { get; set; }
    public Guid? AutomationId { get; set; }
    public Guid ContainerId { get; set; }
    public bool AllowExternalEntity { get; set; }
}
