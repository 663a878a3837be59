using System.Collections.Generic;

namespace UiPath.Studio.Core.Project
{
    /// <summary>
    /// Where the projects and solutions of this user are kept on disk, by id.
    /// </summary>
    public interface IProjectRepository
    {
        string GetProjectPath(string projectId);

        string GetProjectJsonPath(string projectId);

        string GetSolutionPath(string solutionId);

        bool SetProjectPath(string projectId, string projectPath);

        bool SetSolutionPath(string solutionId, string solutionPath);

        bool RemoveProjectPath(string projectPath);
    }

    /// <summary>
    /// The content of the local repository file: project and solution folders by id.
    /// </summary>
    public class ProjectResourcesMap
    {
        public Dictionary<string, ProjectMetadata> ProjectPathsMap { get; set; } = new Dictionary<string, ProjectMetadata>();

        public Dictionary<string, SolutionMetadata> SolutionPathsMap { get; set; } = new Dictionary<string, SolutionMetadata>();
    }

    public class ProjectMetadata
    {
        public string Path { get; set; }
    }

    public class SolutionMetadata
    {
        public string Path { get; set; }
    }
}
