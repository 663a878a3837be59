using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Project.Publish.Services;

/// <summary>
/// Runs the workflow analyzer over the open project before it is validated or published.
/// </summary>
public interface IProjectAnalyzerValidator
{
    Task<ProjectAnalyzerValidationResult> ValidateAsync(ValidationReason reason);
}

/// <summary>
/// The analyzer's verdict on the project: valid when no rule reported an error.
/// </summary>
public class ProjectAnalyzerValidationResult
{
    public bool IsValid { get; set; }
}
