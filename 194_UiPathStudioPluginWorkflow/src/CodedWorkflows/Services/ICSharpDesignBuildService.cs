namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services;

/// <summary>
/// The design-time build of a project's C# code files.
/// </summary>
internal interface ICSharpDesignBuildService : IDesignBuildService
{
}
