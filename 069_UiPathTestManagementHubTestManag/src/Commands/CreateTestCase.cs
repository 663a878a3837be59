/*
 * Command describing a new test case in a project container; the virtual properties let
 * CreateTestCaseLegacy rename them for JSON.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

/// <summary>
/// Represents a command to create a test case.
/// </summary>
public class CreateTestCase : BaseEntityCommand, IProjectAware
{
    public virtual Guid ProjectId { get; set; }
    [JsonProperty]
    public string Version { get; set; }
    public virtual string InputParams { get; set; }
    public virtual Guid? AutomationId { get; set; }
    public virtual Guid ContainerId { get; set; }
    public virtual string ForeignReference { get; set; }
    public virtual Guid? ConnectorTestCaseId { get; set; }
    /// <summary>
    /// Serializes the runtime type with Newtonsoft.Json, so a CreateTestCaseLegacy instance prints
    /// with its snake_case names and inherited properties included.
    /// </summary>
    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }
}
