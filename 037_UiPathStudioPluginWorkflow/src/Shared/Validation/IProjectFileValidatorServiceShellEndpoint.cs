namespace UiPath.Studio.Plugin.Workflow.Shared.Validation;

/// <summary>
/// The shell's file validator service that hands each file to the project process to validate.
/// </summary>
public interface IProjectFileValidatorServiceShellEndpoint : IProjectFileValidatorService
{
}
