using System.Threading.Tasks;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Execution.Services
{
    /// <summary>
    /// Validates what is about to run: the document run alone, or the whole project.
    /// </summary>
    public interface IExecutionValidationService
    {
        Task<ValidationOperationResult> ValidateAsync(IDocument document);

        /// <summary>Validates the documents that are about to run one after another.</summary>
        Task<ValidationOperationResult> ValidateAsync(System.Collections.Generic.IEnumerable<IDocument> documents);

        Task<ValidationOperationResult> ValidateAsync();
    }
}
