using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace UiPath.ResourceBuilder.Clients.AutomationSolutions;

/// <summary>
/// The status of the instance.
/// </summary>
[GeneratedCode("NJsonSchema", "14.0.3.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
public enum WorkflowStatus
{
    [EnumMember(Value = "QueuedInstall")]
    QueuedInstall = 0,
    [EnumMember(Value = "Installed")]
    Installed = 1,
    [EnumMember(Value = "Uninstalled")]
    Uninstalled = 2,
    [EnumMember(Value = "MarkedDeploymentSuccessful")]
    MarkedDeploymentSuccessful = 3,
    [EnumMember(Value = "Activated")]
    Activated = 4,
    [EnumMember(Value = "Deactivated")]
    Deactivated = 5,
    [EnumMember(Value = "Installing")]
    Installing = 6,
    [EnumMember(Value = "Uninstalling")]
    Uninstalling = 7,
    [EnumMember(Value = "MarkingDeploymentSuccessful")]
    MarkingDeploymentSuccessful = 8,
    [EnumMember(Value = "Activating")]
    Activating = 9,
    [EnumMember(Value = "Deactivating")]
    Deactivating = 10,
    [EnumMember(Value = "InstallError")]
    InstallError = 11,
    [EnumMember(Value = "UninstallError")]
    UninstallError = 12,
    [EnumMember(Value = "MarkDeploymentSuccessfulError")]
    MarkDeploymentSuccessfulError = 13,
    [EnumMember(Value = "ActivateError")]
    ActivateError = 14,
    [EnumMember(Value = "DeactivateError")]
    DeactivateError = 15,
    [EnumMember(Value = "Failed")]
    Failed = 16,
    [EnumMember(Value = "InstallTimedOut")]
    InstallTimedOut = 17,
    [EnumMember(Value = "Unknown")]
    Unknown = 18,
    [EnumMember(Value = "Validating")]
    Validating = 19,
    [EnumMember(Value = "Validated")]
    Validated = 20,
    [EnumMember(Value = "ValidateError")]
    ValidateError = 21,
    [EnumMember(Value = "RollbackError")]
    RollbackError = 22,
    [EnumMember(Value = "QueuedActivate")]
    QueuedActivate = 23,
    [EnumMember(Value = "QueuedUninstall")]
    QueuedUninstall = 24,
    [EnumMember(Value = "ActivateTimedOut")]
    ActivateTimedOut = 25,
    [EnumMember(Value = "UninstallTimedOut")]
    UninstallTimedOut = 26,
}
