/*
 * Declares the operations for looking up, recording and removing the local paths behind web
 * project and solution identifiers.
 */
namespace UiPath.Studio.WebProjects.Services;

public interface IWebResourcesMapProvider
{
    public string GetProjectPath(string webProjectId);
    public bool SetProjectPath(string webProjectId, string projectPath);
    public bool RemoveProjectPath(string projectPath);
    public string GetSolutionPath(string webSolutionId);
    public bool SetSolutionPath(string webSolutionId, string solutionPath);
}
