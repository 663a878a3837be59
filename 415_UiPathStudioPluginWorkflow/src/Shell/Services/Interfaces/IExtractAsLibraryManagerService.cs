/*
 * Starts one extract-as-library run; the UI service's command calls it.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Shell.Services.Interfaces
{
    internal interface IExtractAsLibraryManagerService
    {
        Task Extract();
    }
}
