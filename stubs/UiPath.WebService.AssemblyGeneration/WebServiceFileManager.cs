// Stand-in for the web-service generator library's file keeping: a service's generated assembly
// is <local data>/WebServices/<namespace>.dll.
using System.IO;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.ActivitiesGenerator;
using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Service.Interfaces;

namespace UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Service
{
    public interface IWebServiceFileManager
    {
        string GetGeneratedAssemblyPath(ProjectWebService webService, string projectLocalFolder);

        /// <summary>True when the service's generated assembly is in the local data folder.</summary>
        bool IsResolved(ProjectWebService webService, string projectLocalFolder);

        /// <summary>Writes the service's generated assembly; false when it can't be written.</summary>
        Task<bool> SaveServiceFilesAsync(ProjectWebService webService, string projectFolder, string projectLocalFolder, IDllWriter dllWriter);
    }
}

namespace UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Service
{
    public sealed class WebServiceFileManager : IWebServiceFileManager
    {
        public string GetGeneratedAssemblyPath(ProjectWebService webService, string projectLocalFolder) =>
            Path.Combine(projectLocalFolder ?? string.Empty, "WebServices", webService.Namespace + ".dll");

        public bool IsResolved(ProjectWebService webService, string projectLocalFolder) =>
            webService != null && File.Exists(GetGeneratedAssemblyPath(webService, projectLocalFolder));

        public async Task<bool> SaveServiceFilesAsync(ProjectWebService webService, string projectFolder, string projectLocalFolder, IDllWriter dllWriter)
        {
            try
            {
                await dllWriter.WriteAssembly(GetGeneratedAssemblyPath(webService, projectLocalFolder));
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }
    }
}

namespace UiPath.WebService.AssemblyGeneration
{
    using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Service;

    public static class ServiceRegistry
    {
        /// <summary>Registers the document loading and generation service and the file keeping.</summary>
        public static void Register(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IActivitiesGeneratorService, ActivitiesGeneratorService>();
            serviceLocator.RegisterType<IWebServiceFileManager, WebServiceFileManager>();
        }
    }
}
