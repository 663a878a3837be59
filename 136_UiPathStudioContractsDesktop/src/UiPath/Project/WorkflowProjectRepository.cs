using System.IO;
using System.IO.Abstractions;
using System.Text.Json;

namespace UiPath.Project
{
    public interface IWorkflowProjectRepository
    {
        WorkflowProject OpenProjectFromText(string text, string path, bool validate);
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
    }
}
