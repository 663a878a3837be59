/*
 * Command for creating a test case from an imported project; unlike CreateTestCase, AutomationId
 * is a string and the text fields start as empty strings rather than null.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateTestCaseFromProjectImport : BaseEntityCommand, IProjectAware
{
    public Guid? ConnectorTestCaseId { get; set; }
    public Guid ProjectId { get; set; }

    public string Version { get; set; } = string.Empty;

    public string InputParams { get; set; } = string.Empty;

    /// <summary>
    /// Kept as text, so the imported value is not parsed as a Guid here.
    /// </summary>
    public string AutomationId { get; set; } = string.Empty;

    public string AutomationTestCaseName { get; set; } = string.Empty;

    public string AutomationProjectName { get; set; } = string.Empty;

    public string ForeignReference { get; set; } = string.Empty;

    /// <summary>
    /// Returns the whole command as JSON via Newtonsoft.Json.
    /// </summary>
    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }
}
