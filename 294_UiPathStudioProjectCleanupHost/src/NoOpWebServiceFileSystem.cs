using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.ActivitiesGenerator;
using UiPath.Studio.Plugin.Workflow.Contracts.ActivitiesGenerator;
using IWebServiceFileSystem = UiPath.Studio.Plugin.Workflow.Contracts.ActivitiesGenerator.IWebServiceFileSystem;
using IProjectWebService = UiPath.WebService.AssemblyGeneration.ProjectWebService;

namespace UiPath.Studio.ProjectCleanup.Host
{
    internal sealed class NoOpWebServiceFileSystem : IWebServiceFileSystem
    {
        /// <summary>
        /// Starting an edit is not possible in the host, so the call throws.
        /// </summary>
        public Task<bool> BeginEditService(string webService, IProject project)
        {
            throw new System.NotSupportedException();
        }

        public void CleanWebServicesFromRoot(string projectFolder, IEnumerable<IProjectWebService> projectWebServices)
        {
            throw new System.NotSupportedException();
        }

        public void CopyWebServicesToRoot(string projectFolder, string projectLocalFolder, IEnumerable<IProjectWebService> projectWebServices)
        {
            throw new System.NotSupportedException();
        }

        public string GetGeneratedAssemblyPath(IProjectWebService webService, string projectLocalFolder)
        {
            // No generated assembly exists in the host, so the path comes back empty instead of
            // throwing.
            return string.Empty;
        }

        public string GetRelativePath(string name)
        {
            // Same empty result for every name.
            return string.Empty;
        }

        public string GetServiceJsonPath(string name, string projectFolder)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Resolution checks throw rather than reporting false, so callers must not ask whether a
        /// service is resolved.
        /// </summary>
        public bool IsResolved(IProjectWebService webService, string projectLocalFolder)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// This throws rather than returning false.
        /// </summary>
        public bool JsonPathExists(string path)
        {
            throw new System.NotSupportedException();
        }

        public IProjectWebService LoadProjectService(UiPath.Project.ProjectData.ProjectWebServiceData projectData, string root)
        {
            // Null stands for no loaded service; callers of this stub must tolerate a null
            // service.
            return null;
        }

        public Task RemoveServiceBinariesAsync(IProjectWebService webService, string projectLocalFolder)
        {
            throw new System.NotSupportedException();
        }

        public Task RemoveServiceDocumentAsync(IProjectWebService webService, string projectFolder)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Saving generated files is not supported here and throws.
        /// </summary>
        public Task<bool> SaveServiceFilesAsync(IProjectWebService webService, string projectFolder, string projectLocalFolder, IDllWriter dllWriter)
        {
            throw new System.NotSupportedException();
        }
    }
}
