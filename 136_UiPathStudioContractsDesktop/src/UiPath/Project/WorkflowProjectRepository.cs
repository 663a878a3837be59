using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.IO.Abstractions;
using System.Text.Json;

namespace UiPath.Project
{
    public interface IWorkflowProjectRepository
    {
        WorkflowProject OpenProjectFromText(string text, string path, bool validate);

        /// <summary>The project file in the folder; null when it holds none.</summary>
        string LookupProjectFile(string directory);

        /// <summary>Reads the project file at the path.</summary>
        Task<ProjectReadResult> Read(string path, IDictionary<string, string> variables);

        /// <summary>Writes the project back to the file it was read from.</summary>
        void Save(IWorkflowProject project);
    }

    /// <summary>A project file as it was read.</summary>
    public class ProjectReadResult
    {
        public ProjectReadResult(WorkflowProject project)
        {
            Project = project;
        }

        public WorkflowProject Project { get; }
    }

    /// <summary>
    /// Reads workflow projects from their project file's JSON.
    /// </summary>
    public class WorkflowProjectRepository : IWorkflowProjectRepository
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        };

        private readonly IFileSystem _fileSystem;

        public WorkflowProjectRepository(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// With validate, a project file without a name is refused (InvalidDataException).
        /// </summary>
        public WorkflowProject OpenProjectFromText(string text, string path, bool validate)
        {
            var project = JsonSerializer.Deserialize<WorkflowProject>(text, Options);
            if (validate && string.IsNullOrEmpty(project?.Name))
            {
                throw new InvalidDataException($"The project file {path} has no name.");
            }

            project.FilePath = path;
            return project;
        }

        /// <summary>
        /// Reads the project file at the path (through the file system given, else the disk's).
        /// </summary>
        public WorkflowProject OpenProjectFromPath(string path)
        {
            var text = _fileSystem != null ? _fileSystem.File.ReadAllText(path) : File.ReadAllText(path);
            return OpenProjectFromText(text, path, false);
        }

        public string LookupProjectFile(string directory)
        {
            var path = Path.Combine(directory, WorkflowProjectConstants.ProjectJsonFileName);
            return (_fileSystem != null ? _fileSystem.File.Exists(path) : File.Exists(path)) ? path : null;
        }

        /// <summary>The variables are handed on by the callers; none of the sources reads them.</summary>
        public Task<ProjectReadResult> Read(string path, IDictionary<string, string> variables)
            => Task.FromResult(new ProjectReadResult(OpenProjectFromPath(path)));

        public void Save(IWorkflowProject project)
        {
            var text = JsonSerializer.Serialize((object)project, new JsonSerializerOptions(Options) { WriteIndented = true });
            if (_fileSystem != null)
            {
                _fileSystem.File.WriteAllText(project.FilePath, text);
            }
            else
            {
                File.WriteAllText(project.FilePath, text);
            }
        }
    }
}
