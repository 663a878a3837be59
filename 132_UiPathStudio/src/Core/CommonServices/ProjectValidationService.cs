/*
 * Validates one document, several documents, chosen project items or the whole project. Each entry
 * point removes old errors for what it checks, saves the affected documents, optionally refreshes
 * the project tree, and keeps only items whose validator accepts the settings. It then hands those
 * items to a ProjectValidator from the injected factory, which runs them under a loading form.
 * Afterwards it may raise ValidationCompleted, refresh changed items through the dispatcher and
 * focus the errors panel, depending on the path and the settings. Items registered through
 * AddItemsToValidate take part only in whole-project runs.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Shared.EnumerableExtensions;
using UiPath.Models;
using UiPath.Studio.Analytics;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Studio.Analytics.Operations;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Core;
using UiPath.Studio.Core.CommonServices;
namespace UiPath.Studio.Core.CommonServices;

using IPerformanceLog = UiPath.Studio.Contracts.IPerformanceLog;

public sealed class ProjectValidationService(IProjectService projectService, ITelemetryProviderExtended telemetryProvider, Func<IProjectUIService> projectUiService, IDocumentService documentService, IDispatcherService dispatcherService, Func<IErrorsServicesRepository> errorsServicesRepository, Func<IErrorsService> errorsServiceFactory, ProjectValidator.Factory projectValidatorFactory, IPerformanceLog performanceLog) : IProjectValidationService
{
    /// <summary>
    /// Extra validable items that are not found by walking the project tree; ValidateProjectAsync
    /// merges them into every project run, and AddItemsToValidate skips one already in the list.
    /// </summary>
    private readonly List<IValidable> _additionalItemsToValidate = [];
    private readonly IProjectService _projectService = projectService ?? throw new ArgumentNullException(nameof(projectService));
    private readonly Func<IProjectUIService> _projectUiService = projectUiService ?? throw new ArgumentNullException(nameof(projectUiService));
    private readonly IDocumentService _documentService = documentService ?? throw new ArgumentNullException(nameof(documentService));
    private readonly IDispatcherService _dispatcherService = dispatcherService;
    private readonly Func<IErrorsServicesRepository> _errorsServicesRepository = errorsServicesRepository;
    /// <summary>
    /// The errors service factory is invoked once here and its instance is kept; the project UI
    /// service and errors repository factories are instead invoked at each use.
    /// </summary>
    private readonly IErrorsService _errorsService = errorsServiceFactory.Invoke() ?? throw new ArgumentNullException(nameof(errorsServiceFactory));
    private readonly ProjectValidator.Factory _projectValidatorFactory = projectValidatorFactory;
    private readonly ITelemetryProviderExtended _telemetryProvider = telemetryProvider;
    private readonly IPerformanceLog _performanceLog = performanceLog;
    /// <summary>
    /// ValidateDocumentAsync skips this event when nothing can be validated, the multi-item methods
    /// raise it even for an empty set, and ValidateProjectAsync skips it when nothing is found.
    /// </summary>
    public event AsyncEventHandler<ValidationOperationResult> ValidationCompleted;
    public void AddItemsToValidate(IValidable validable)
    {
        if (!_additionalItemsToValidate.Contains(validable))
        {
            _additionalItemsToValidate.Add(validable);
        }
    }
    public async Task<ValidationOperationResult> ValidateDocumentAsync(IDocument document, ValidationSettings validationSettings)
    {
        using var _ = _performanceLog.TrackInterval(null);
        using var operation = _telemetryProvider.CreateTelemetryOperationScope("ValidateDocumentOperation");
        // Old errors of this file are removed before saving and validating, so the list shows only
        // this run's findings.
        await _errorsService.RemoveErrors(document?.FilePath);
        await _documentService.SaveAsync(document);
        await RefreshProjectItemsTree(validationSettings);
        // The project tree's item for the document is preferred; when there is none, the document
        // itself is validated.
        var projectItem = (IValidable)_projectService.GetProjectItemForDocument(document) ?? document;
        // With no validator, or one that refuses these settings, the method returns Valid without
        // validating, raising the event or refreshing the UI.
        if (projectItem?.GetValidator() is null || projectItem.GetValidator()?.CanValidate(validationSettings) == false)
        {
            return ValidationOperationResult.Valid;
        }
        var projectValidator = _projectValidatorFactory(new List<IValidable> { projectItem }, validationSettings);
        var result = await projectValidator.ValidateWithLoadingForm();
        await AsyncEventInvoker.SafeInvokeAsync(ValidationCompleted, this, result);
        // Unlike ValidateItems, this refresh runs whatever RefreshProjectItems says; it touches
        // only items whose validity or tooltip changed.
        await _dispatcherService.InvokeAsync(() => _projectUiService().RefreshItemsAsync(projectValidator.ItemsToUpdate));
        CheckFocusErrors(validationSettings, result);
        return result;
    }
    public async Task<ValidationOperationResult> ValidateDocumentsAsync(IEnumerable<IDocument> documents, ValidationSettings validationSettings)
    {
        // Count() enumerates the documents once here and again in the loop below.
        using var _ = _performanceLog.TrackInterval($"Documents: {documents.Count()}");
        var itemsToValidate = new List<IValidable>();
        await RefreshProjectItemsTree(validationSettings);
        foreach (var document in documents)
        {
            await _errorsService.RemoveErrors(document.FilePath);
            await _documentService.SaveAsync(document);
            var projectItem = (IValidable)_projectService.GetProjectItemForDocument(document) ?? document;
            // Items without a validator, or whose validator refuses the settings, are dropped
            // without notice.
            AddItemToValidate(projectItem, itemsToValidate, validationSettings);
        }
        var result = await ValidateItems(itemsToValidate, validationSettings);
        await AsyncEventInvoker.SafeInvokeAsync(ValidationCompleted, this, result);
        return result;
    }
    public async Task<ValidationOperationResult> ValidateProjectItemsAsync(IEnumerable<IProjectItem> projectItems, ValidationSettings validationSettings)
    {
        using var _ = _performanceLog.TrackInterval($"Project items: {projectItems.Count()}");
        var itemsToValidate = new List<IValidable>();
        await RefreshProjectItemsTree(validationSettings);
        foreach (var projectItem in projectItems)
        {
            await _errorsService.RemoveErrors(projectItem.Location);
            // Saving by location may return the open document; that document is validated in
            // preference to the project item.
            var initialProjectItem = (IValidable)await SaveDocumentOfProjectItem(projectItem) ?? projectItem;
            AddItemToValidate(initialProjectItem, itemsToValidate, validationSettings);
        }
        var result = await ValidateItems(itemsToValidate, validationSettings);
        await AsyncEventInvoker.SafeInvokeAsync(ValidationCompleted, this, result);
        return result;
    }
    private static void AddItemToValidate(IValidable validableItem, List<IValidable> itemsToValidate, ValidationSettings validationSettings)
    {
        // A null validator yields false through ?? false, so such items are never added.
        if (validableItem.GetValidator()?.CanValidate(validationSettings) ?? false)
        {
            itemsToValidate.Add(validableItem);
        }
    }
    private async Task<IDocument> SaveDocumentOfProjectItem(IProjectItem projectItem)
    {
        return await _documentService.SaveDocumentAsync(projectItem.Location);
    }
    private async Task<ValidationOperationResult> ValidateItems(List<IValidable> itemsToValidate, ValidationSettings validationSettings)
    {
        // An empty list returns Valid without creating a validator; the calling method still
        // raises ValidationCompleted.
        if (itemsToValidate.Count == 0)
        {
            return ValidationOperationResult.Valid;
        }
        var projectValidator = _projectValidatorFactory(itemsToValidate, validationSettings);
        var result = await projectValidator.ValidateWithLoadingForm();
        // Here the UI refresh depends on the same RefreshProjectItems flag that controls the tree
        // refresh.
        if (validationSettings.RefreshProjectItems)
        {
            await _dispatcherService.InvokeAsync(() => _projectUiService().RefreshItemsAsync(projectValidator.ItemsToUpdate));
        }
        CheckFocusErrors(validationSettings, result);
        return result;
    }
    public async Task<(ValidationOperationResult, IEnumerable<IProjectItem>)> ValidateProjectAsync(ValidationSettings validationSettings)
    {
        using var _ = _performanceLog.TrackInterval(null, "ProjectValidationService.ValidateProjectAsync");
        using var telemetryOperation = _telemetryProvider.CreateTelemetryOperationScope<MultipleFilesOperation>("ValidateProjectOperation");
        // The whole error list is cleared, not per file, because every item is about to be
        // validated again.
        _errorsService.Clear();
        await _documentService.SaveAll();
        await RefreshProjectItemsTree(validationSettings);
        // Walks the entire tree with ShouldValidateItem as the filter; for example, with
        // ValidateAllItems false, an ignored validatable item is excluded, while a workflow
        // library file is kept.
        var validatableItems = await _projectService.CurrentProject.Root.GetAllProjectItems((IProjectItem v) => ShouldValidateItem(v, validationSettings.ValidateAllItems));
        validatableItems = validatableItems.Where((IProjectItem item) => item.GetValidator()?.CanValidate(validationSettings) ?? false);
        telemetryOperation.TelemetryOperation.FileCount = validatableItems.Count();
        if (!validatableItems.Any() && _additionalItemsToValidate.Count == 0)
        {
            return (ValidationOperationResult.Valid, Enumerable.Empty<IProjectItem>());
        }
        // Union drops duplicates, so an additional item that is also in the tree is validated
        // once.
        var validatableItemsList = validatableItems.Cast<IValidable>().Union(_additionalItemsToValidate).ToList();
        var projectValidator = _projectValidatorFactory(validatableItemsList, validationSettings);
        // Only the project run takes cancellability from the settings; the other paths use the
        // default of true.
        var result = await projectValidator.ValidateWithLoadingForm(validationSettings.IsCancellable);
        result.IsProjectValidated = true;
        await AsyncEventInvoker.SafeInvokeAsync(ValidationCompleted, this, result);
        await _dispatcherService.InvokeAsync(() => _projectUiService().RefreshItemsAsync(projectValidator.ItemsToUpdate));
        CheckFocusErrors(validationSettings, result);
        // The items found invalid are returned alongside the result so the caller can act on them.
        return (result, projectValidator.ErrorItems);
    }
    private void CheckFocusErrors(ValidationSettings validationSettings, ValidationOperationResult validationOperationResult)
    {
        // With LogErrors off, the errors panel is never focused, whatever FocusErrors says.
        if (!validationSettings.LogErrors)
        {
            return;
        }
        switch (validationSettings.FocusErrors)
        {
            case FocusErrors.Always:
                _errorsServicesRepository()?.FocusErrors();
                break;
            case FocusErrors.None:
                break;
            case FocusErrors.IfSucceeded:
                // IfSucceeded focuses only when the status is exactly Succeeded, not when the run
                // was canceled or failed.
                if (validationOperationResult.ValidationOperationStatus == ValidationOperationStatus.Succeeded)
                {
                    _errorsServicesRepository()?.FocusErrors();
                }
                break;
            case FocusErrors.Errors:
            case FocusErrors.ErrorsIfInActiveDesigner:
                // The errors are shown when the validation found some (the active designer's are among them).
                if (validationOperationResult.ValidationOperationStatus != ValidationOperationStatus.Succeeded)
                {
                    _errorsServicesRepository()?.FocusErrors();
                }
                break;
            default:
                // Any value outside the handled members throws.
                throw new InvalidEnumArgumentException();
        }
    }
    private async Task RefreshProjectItemsTree(ValidationSettings validationSettings)
    {
        if (validationSettings.RefreshProjectItems)
        {
            await _projectUiService().RefreshAsync();
        }
    }
    /// <summary>
    /// Workflow library files always pass; with validateAllItems, any validatable item passes;
    /// otherwise only validatable items that are not ignored.
    /// </summary>
    internal static bool ShouldValidateItem(IProjectItem item, bool validateAllItems)
    {
        if (item is IWorkflowLibraryFileProjectItem)
        {
            return true;
        }
        if (validateAllItems)
        {
            return item is IValidatableProjectItem;
        }
        // For an item that is not IValidatableProjectItem the left side is null, and null == false
        // is false, so it is excluded.
        return (item as IValidatableProjectItem)?.IsIgnored == false;
    }
}
