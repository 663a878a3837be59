using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Studio.Contracts
{
    /// <summary>A document open in the studio.</summary>
    public interface IDocument
    {
    }

    /// <summary>Something whose items can be queued for the next validation pass.</summary>
    public interface IValidable
    {
    }

    /// <summary>How a validation pass runs.</summary>
    public class ValidationSettings
    {
    }

    public enum ValidationOperationResult
    {
        Valid,
        Invalid,
    }

    /// <summary>
    /// Validates open documents and the whole project.
    /// </summary>
    public interface IProjectValidationService
    {
        Task<ValidationOperationResult> ValidateDocumentAsync(IDocument document, ValidationSettings validationSettings);

        Task<ValidationOperationResult> ValidateDocumentsAsync(IEnumerable<IDocument> documents, ValidationSettings validationSettings);

        /// <summary>The result, with the project items that failed.</summary>
        Task<(ValidationOperationResult, IEnumerable<IProjectItem>)> ValidateProjectAsync(ValidationSettings validationSettings);

        void AddItemsToValidate(IValidable validable);
    }
}
