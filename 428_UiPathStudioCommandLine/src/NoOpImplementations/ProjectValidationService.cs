/*
 * Fulfils the validation contract without validating anything: every document, document set and
 * project is reported as Valid.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.CommandLine.NoOpImplementations
{
    internal class ProjectValidationService : IProjectValidationService
    {
        /// <summary>
        /// The validation settings are ignored and an already completed task is returned.
        /// </summary>
        public Task<ValidationOperationResult> ValidateDocumentAsync(IDocument document, ValidationSettings validationSettings)
        {
            return Task.FromResult(ValidationOperationResult.Valid);
        }

        public Task<ValidationOperationResult> ValidateDocumentsAsync(IEnumerable<IDocument> documents, ValidationSettings validationSettings)
        {
            return Task.FromResult(ValidationOperationResult.Valid);
        }

        /// <summary>
        /// The tuple pairs Valid with an empty item sequence, so callers iterating the items see
        /// none.
        /// </summary>
        public Task<(ValidationOperationResult,IEnumerable<IProjectItem>)> ValidateProjectAsync(ValidationSettings validationSettings)
        {
            return Task.FromResult((ValidationOperationResult.Valid, Enumerable.Empty<IProjectItem>()));
        }

        /// <summary>
        /// The item is discarded and nothing is queued for later validation.
        /// </summary>
        public void AddItemsToValidate(IValidable validable)
        {
        }

        /// <summary>No validation runs, so the event is never raised.</summary>
        public event UiPath.Shared.AsyncEventHandler<ValidationOperationResult> ValidationCompleted
        {
            // The add and remove accessors discard the handler, so subscribing keeps no reference
            // to it.
            add { }
            remove { }
        }
    }
}
