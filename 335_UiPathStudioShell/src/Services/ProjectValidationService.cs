/*
 * Validates one document, a set of documents or the whole current project against a
 * ValidationSettings value. Every path follows the same order: optionally refresh the project
 * view, clear stale errors, save, map each document to its project item (or keep the document
 * itself), keep only items whose validator accepts the settings, then build a ProjectValidator
 * through the factory and run it behind a loading form. After validation, the items the validator
 * reports as changed are refreshed through the dispatcher, and errors are focused as the settings
 * ask. Items registered through AddItemsToValidate are kept for the service's lifetime and only
 * whole-project validation includes them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Shell.Validation;


namespace UiPath.Studio.Shell.Services
{
    internal class ProjectValidationService : IProjectValidationService
    {
        /// <summary>
        /// Extra validables that only ValidateProjectAsync merges in; nothing here removes entries,
        /// so once added they take part in every later project validation.
        /// </summary>
        private readonly List<IValidable> _additionalItemsToValidate = new List<IValidable>();

        private readonly IDispatcherService _dispatcherService;
        private readonly IDocumentService _documentService;
        private readonly IErrorsService _errorsService;
        /// <summary>
        /// Invoked on each use rather than once; its result may be null, which CheckFocusErrors
        /// tolerates with a null-conditional call.
        /// </summary>
        private readonly Func<IErrorsServicesRepository> _errorsServicesRepository;
        private readonly IProjectService _projectService;
        /// <summary>
        /// Invoked each time a refresh is needed, so the current project UI service is fetched at
        /// that moment.
        /// </summary>
        private readonly Func<IProjectUIService> _projectUiService;
        private readonly ProjectValidator.Factory _projectValidatorFactory;

        /// <summary>
        /// The project, project UI and document services, and the errors service produced by its
        /// factory, are checked for null; the errors service factory is called once here, so the
        /// same errors service is used for the service's whole lifetime.
        /// </summary>
        public ProjectValidationService(
            IProjectService projectService,
            Func<IProjectUIService> projectUiService,
            IDocumentService documentService,
            IDispatcherService dispatcherService,
            Func<IErrorsServicesRepository> errorsServicesRepository,
            Func<IErrorsService> errorsServiceFactory,
            ProjectValidator.Factory projectValidatorFactory)
        {
            _projectService = projectService ?? throw new ArgumentNullException(nameof(projectService));
            _projectUiService = projectUiService ?? throw new ArgumentNullException(nameof(projectUiService));
            _documentService = documentService ?? throw new ArgumentNullException(nameof(documentService));
            _dispatcherService = dispatcherService;
            _errorsServicesRepository = errorsServicesRepository;
            _errorsService = errorsServiceFactory() ?? throw new ArgumentNullException(nameof(errorsServiceFactory));
            _projectValidatorFactory = projectValidatorFactory;
        }
        public void AddItemsToValidate(IValidable validable)
        {
            // Contains keeps an item from being listed twice, so registering the same validable
            // repeatedly has no further effect.
            if (!_additionalItemsToValidate.Contains(validable))
            {
                _additionalItemsToValidate.Add(validable);
            }
        }

        public async Task<ValidationOperationResult> ValidateDocumentAsync(IDocument document, ValidationSettings validationSettings)
        {
            // Any requested refresh of the project view finishes before errors are cleared and the
            // document is saved.
            await CheckRefreshItemsAsync(validationSettings);

            // The file's errors are removed and the document saved before the validator check, so
            // even a document that turns out not to be validatable leaves with its old errors
            // cleared.
            _errorsService.RemoveErrors(document.FilePath);
            await _documentService.SaveAsync(document);

            // A document that has no project item is validated as itself.
            IValidable resource = _projectService.GetProjectItemForDocument(document) ?? document;
            // Either no validator or a validator that refuses these settings ends the call with
            // Valid and no validation run.
            if (resource.GetValidator() == null || resource.GetValidator()?.CanValidate(validationSettings) == false)
            {
                return ValidationOperationResult.Valid;
            }

            var validator = _projectValidatorFactory(new List<IValidable>() { resource }, validationSettings);
            var operationResult = await validator.ValidateWithLoadingForm();

            // Unlike ValidateDocumentsAsync, the refresh of updated items here happens whatever
            // RefreshProjectItems says.
            await _dispatcherService.InvokeAsync(() => _projectUiService().RefreshItemsAsync(validator.ItemsToUpdate));
            CheckFocusErrors(validationSettings, operationResult);

            return operationResult;
        }

        /// <summary>
        /// Each document is cleared of errors and saved in turn, even those that are then skipped.
        /// Example: three documents where one has no validator give a single ProjectValidator over
        /// the other two; an empty sequence, or one with nothing validatable, returns Valid without
        /// building a validator.
        /// </summary>
        public async Task<ValidationOperationResult> ValidateDocumentsAsync(IEnumerable<IDocument> documents, ValidationSettings validationSettings)
        {
            var itemsToValidate = new List<IValidable>();

            await CheckRefreshItemsAsync(validationSettings);

            foreach (var document in documents)
            {
                _errorsService.RemoveErrors(document.FilePath);
                await _documentService.SaveAsync(document);

                var item = _projectService.GetProjectItemForDocument(document) ?? document;
                // Comparing with true treats a missing validator the same as one that refuses the
                // settings.
                if (item.GetValidator()?.CanValidate(validationSettings) == true)
                {
                    itemsToValidate.Add(item);
                }
            }

            if (itemsToValidate.Count > 0)
            {
                var validator = _projectValidatorFactory(itemsToValidate, validationSettings);
                var operationResult = await validator.ValidateWithLoadingForm();

                // Here the refresh of updated items depends on RefreshProjectItems, the same flag
                // that controls the refresh done before validation.
                if (validationSettings.RefreshProjectItems)
                {
                    await _dispatcherService.InvokeAsync(() => _projectUiService().RefreshItemsAsync(validator.ItemsToUpdate));
                }
                CheckFocusErrors(validationSettings, operationResult);

                return operationResult;
            }
            return ValidationOperationResult.Valid;
        }

        public async Task<(ValidationOperationResult, IEnumerable<IProjectItem>)> ValidateProjectAsync(ValidationSettings validationSettings)
        {
            // The view refresh happens before errors are cleared and everything is saved, as in
            // the single-document path.
            await CheckRefreshItemsAsync(validationSettings);

            // All errors are cleared, not only those of the items about to be validated.
            _errorsService.Clear();
            await _documentService.SaveAll();

            // The predicate is true only for items that implement ITogglePublishableItem and are
            // not ignored; for any other item the null-conditional gives null, which is not equal
            // to false.
            var itemsToValidate = await _projectService.CurrentProject.Root.GetAllProjectItems(item => (item as ITogglePublishableItem)?.IsIgnored == false);
            // Where is deferred, so this filter and its GetValidator calls run again each time the
            // sequence is enumerated by Any and by Cast below.
            itemsToValidate = itemsToValidate.Where(item => item.GetValidator()?.CanValidate(validationSettings) ?? false);

            // Only when both the filtered project items and the extra items are empty is Valid
            // returned without validation; extra items never pass the CanValidate filter.
            if (!itemsToValidate.Any() && !_additionalItemsToValidate.Any())
            {
                return (ValidationOperationResult.Valid, Enumerable.Empty<IProjectItem>());
            }
            // Union drops duplicates, so an item that is both a project item and a registered
            // extra item is validated once.
            var validatable = itemsToValidate.Cast<IValidable>().Union(_additionalItemsToValidate).ToList();
            var validator = _projectValidatorFactory(validatable, validationSettings);
            var operationResult = await validator.ValidateWithLoadingForm();

            await _dispatcherService.InvokeAsync(() => _projectUiService().RefreshItemsAsync(validator.ItemsToUpdate));
            CheckFocusErrors(validationSettings, operationResult);

            // Alongside the result, the items the validator marked as having errors are returned
            // to the caller.
            return (operationResult, validator.ErrorItems);
        }
        /// <summary>
        /// AfterValidation focuses errors every time, WhenFailOnly only when the status is Failed,
        /// and Never does nothing; any other value throws InvalidEnumArgumentException after
        /// validation has already run. A null repository skips focusing.
        /// </summary>
        private void CheckFocusErrors(ValidationSettings validationSettings, ValidationOperationResult validationOperationResult)
        {
            switch (validationSettings.FocusErrors)
            {
                case FocusErrors.AfterValidation:
                    _errorsServicesRepository()?.FocusErrors();
                    break;
                case FocusErrors.WhenFailOnly:
                    if (validationOperationResult.ValidationOperationStatus == ValidationOperationStatus.Failed)
                    {
                        _errorsServicesRepository()?.FocusErrors();
                    }
                    break;
                case FocusErrors.Never:
                    break;
                default:
                    throw new InvalidEnumArgumentException();
            }
        }

        /// <summary>
        /// Awaits a full refresh of the project view when RefreshProjectItems is set and does
        /// nothing otherwise.
        /// </summary>
        private async Task CheckRefreshItemsAsync(ValidationSettings validationSettings)
        {
            if (validationSettings.RefreshProjectItems)
            {
                await _projectUiService().RefreshAsync();
            }
        }
    }
}
