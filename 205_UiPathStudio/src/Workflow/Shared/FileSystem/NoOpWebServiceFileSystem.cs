using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.ActivitiesGenerator;
using UiPath.Studio.Plugin.Workflow.Contracts.ActivitiesGenerator;
using UiPath.WebService.AssemblyGeneration;
using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Service;

namespace UiPath.Studio.Workflow.Shared.FileSystem
{
    /// <summary>
    /// The web-service file system of a process that holds no open project: no editor needs to be
    /// asked before a service is edited, and the files are kept by the file manager.
    /// </summary>
    public sealed class NoOpWebServiceFileSystem : IWebServiceFileSystem
    {
        private readonly IWebServiceFileManager _fileManager;

        public NoOpWebServiceFileSystem(IWebServiceFileManager fileManager)
        {
            _fileManager = fileManager;
        }

        public Task<bool> BeginEditService(string webService, IProject project) => Task.FromResult(true);

        public string GetGeneratedAssemblyPath(ProjectWebService webService, string projectLocalFolder) =>
            _fileManager.GetGeneratedAssemblyPath(webService, projectLocalFolder);

        public bool IsResolved(ProjectWebService webService, string projectLocalFolder) =>
            _fileManager.IsResolved(webService, projectLocalFolder);

        public Task<bool> SaveServiceFilesAsync(ProjectWebService webService, string projectFolder, string projectLocalFolder, IDllWriter dllWriter) =>
            _fileManager.SaveServiceFilesAsync(webService, projectFolder, projectLocalFolder, dllWriter);
    }
}
