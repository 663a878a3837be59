/*
 * Lets project.json files be opened through the generic reader contract by delegating parsing to a
 * workflow project repository built on the same file system.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using UiPath.Project;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.Project
{
    internal class ProjectJsonReader : IReader
    {
        private readonly IExtendedFileSystem _fileSystem;
        private readonly WorkflowProjectRepository _projectRepository;

        public ProjectJsonReader(IExtendedFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
            _projectRepository = new WorkflowProjectRepository(fileSystem);
        }

        public bool CanRead(string path)
        {
            // Only the file name is compared, ignoring case and directory; "C:\x\Project.JSON"
            // matches.
            return _fileSystem.Path.GetFileName(path)
                .Equals("project.json", System.StringComparison.InvariantCultureIgnoreCase);
        }

        public async Task<object> ReadAsync(string path)
        {
            // The repository receives an empty dictionary, so no extra entries are passed with the
            // read.
            return await _projectRepository.Read(path, new Dictionary<string, string>());
        }
    }
}
