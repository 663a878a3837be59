using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Shared.Document;

namespace UiPath.Studio.Plugin.Workflow.Shared.UnhandledException.Interfaces
{
    /// <summary>
    /// Makes the project's global exception handler workflow from a global handler template.
    /// </summary>
    public interface IExceptionHandlerFileService
    {
        /// <summary>
        /// Writes the handler workflow (the given XAML) where the template's prompt placed it.
        /// </summary>
        Task CreateNew(IWorkflowDocumentTemplate template, string xamlContent);
    }
}
