using System.Threading.Tasks;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Execution.Services
{
    /// <summary>
    /// Validates what is about to run through the studio's project validation: the errors are
    /// logged and focused, so a run that validation stops shows why.
    /// </summary>
    public class ExecutionValidationService : IExecutionValidationService
    {
        private readonly IProjectValidationService _projectValidationService;

        public ExecutionValidationService(IProjectValidationService projectValidationService)
        {
            _projectValidationService = projectValidationService;
        }

        public Task<ValidationOperationResult> ValidateAsync(IDocument document) =>
            _projectValidationService.ValidateDocumentAsync(document, CreateSettings());

        public Task<ValidationOperationResult> ValidateAsync(System.Collections.Generic.IEnumerable<IDocument> documents) =>
            _projectValidationService.ValidateDocumentsAsync(documents, CreateSettings());

        public async Task<ValidationOperationResult> ValidateAsync()
        {
            var (result, _) = await _projectValidationService.ValidateProjectAsync(CreateSettings());
            return result;
        }

        private static ValidationSettings CreateSettings() => new ValidationSettings
        {
            LogErrors = true,
            FocusErrors = FocusErrors.Always,
        };
    }
}
