/*
 * Runs the validators of a fixed set of items in parallel under a cancellable loading form and
 * merges their results. ValidateWithLoadingForm empties the two result bags, creates a
 * cancellation source shared with the form, and inside the form's callback runs ValidateAllItems
 * with a progress tracker sized to the item count. Each item result is appended to one aggregate
 * and applied by UpdateProjectItem, which records changed and invalid project items and may log
 * the errors relative to the project folder. Callers read ErrorItems and ItemsToUpdate after the
 * call returns.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Models;
using UiPath.Project;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Shared.EnumerableExtensions;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Core.CommonServices;
namespace UiPath.Studio.Core.CommonServices;

public sealed class ProjectValidator(IEnumerable<IValidable> validableItems, ValidationSettings validationSettings, IOutputLoggerService outputLoggerService, IProjectService projectService, ILoadingFormService loadingFormService, IEnumerableExtensions enumerableExtenions) : IProjectValidator
{
    private readonly ILoadingFormService _loadingFormService = loadingFormService;
    private readonly IEnumerableExtensions _enumerableExtenions = enumerableExtenions;
    /// <summary>
    /// The items are copied into a new list at construction, so later changes to the caller's
    /// sequence do not affect the run.
    /// </summary>
    private readonly IList<IValidable> _validatableItems = new List<IValidable>(validableItems);
    /// <summary>
    /// Concurrent bags because parallel item callbacks add to them at the same time; an item can
    /// land twice, which the Distinct calls below remove.
    /// </summary>
    private readonly ConcurrentBag<IProjectItem> _errorItems = [];
    private readonly ConcurrentBag<IProjectItem> _itemsToUpdate = [];
    private readonly ValidationSettings _validationSettings = validationSettings;
    private readonly IOutputLoggerService _outputLoggerService = outputLoggerService;
    private readonly IProjectService _projectService = projectService;
    private ProgressTracker _progressTracker;
    public IEnumerable<IProjectItem> ErrorItems => _errorItems.Distinct();
    public IEnumerable<IProjectItem> ItemsToUpdate => _itemsToUpdate.Distinct();
    public async Task<ValidationOperationResult> ValidateWithLoadingForm(bool isCancellable = true)
    {
        // Emptied first so a second call on the same instance does not keep the previous run's
        // items.
        Clear(_errorItems);
        Clear(_itemsToUpdate);
        CancellationTokenSource cts = new();
        try
        {
            return await _loadingFormService.ShowLoadingForm(LocalizationResources.strings.ValidateProject_LoadingForm_Title, async (onProgressChanged) =>
            {
                // IncrementDoneItems runs once per item in a finally block, so progress reaches
                // this count even when validators throw.
                _progressTracker = new ProgressTracker(onProgressChanged, _validatableItems.Count);
                ItemValidationResult itemsResult;
                try
                {
                    itemsResult = await ValidateAllItems(cts.Token);
                }
                catch (OperationCanceledException _)
                {
                    // Cancellation becomes a Canceled result; any other exception is traced and
                    // becomes Failed, and neither is rethrown.
                    return new ValidationOperationResult(ValidationOperationStatus.Canceled, null);
                }
                catch (Exception e)
                {
                    e.Trace();
                    return new ValidationOperationResult(ValidationOperationStatus.Failed, null);
                }
                finally
                {
                    _progressTracker = null;
                }
                return itemsResult.AsValidationOperationResult(null);
            }, cts, isCancellableForm: true, isCancellable: isCancellable);
        }
        finally
        {
            // The source is disposed only after the loading form has finished with it.
            cts?.Dispose();
        }
    }
    private static void Clear(ConcurrentBag<IProjectItem> concurrentBag)
    {
        while (!concurrentBag.IsEmpty)
        {
            // Drains the bag one element at a time until it reports empty.
            concurrentBag.TryTake(out var _);
        }
    }
    private static bool IsItemUpdated(IProjectItem item, ItemValidationResult validationResult)
    {
        // Returns false and writes nothing when both validity and tooltip already match; otherwise
        // it copies both onto the item and reports a change.
        if (item.IsValid == validationResult.IsValid && item.ToolTip == validationResult.ValidationErrorMessage)
        {
            return false;
        }
        item.IsValid = validationResult.IsValid;
        item.ToolTip = validationResult.ValidationErrorMessage;
        return true;
    }
    private void UpdateProjectItem(IValidable item, ItemValidationResult validationResult)
    {
        // Items that are not project items, such as plain documents, only contribute to the
        // aggregate result.
        if (item is not IProjectItem projectItem || validationResult == null)
        {
            return;
        }
        if (IsItemUpdated(projectItem, validationResult))
        {
            _itemsToUpdate.Add(projectItem);
        }
        if (!validationResult.IsValid)
        {
            _errorItems.Add(projectItem);
        }
        // A canceled item still has its state updated and is recorded above, but its errors are
        // not logged.
        if (validationResult.Canceled)
        {
            return;
        }
        string projectPath = _projectService.CurrentProject?.Directory;
        // Without an open project there is no folder to make paths relative to, so nothing is
        // logged.
        if (projectPath == null)
        {
            return;
        }
        if (_validationSettings.LogErrors && validationResult != null)
        {
            validationResult.Errors?.ForEach(delegate (ErrorSource err)
            {
                // Each error is logged as "relative file path: description" at Error level with
                // the current time.
                _outputLoggerService.Log(new LogEventArgs(DateTime.Now, err.File?.MakeRelative(projectPath) + ": " + err.Description, LogLevel.Error));
            });
        }
    }
    private async Task<ItemValidationResult> ValidateAllItems(CancellationToken cancellationToken)
    {
        // The aggregate starts as able to be validated, and each item result is appended to it as
        // its validator finishes.
        ItemValidationResult result = new ItemValidationResult(canBeValidated: true);
        await _enumerableExtenions.ProcessInParallel(_validatableItems, async delegate (IValidable item)
        {
            // Checked before each item starts, so a cancel stops pending items but not validators
            // already running, which receive the token.
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                ItemValidationResult itemValidationResult = await item.GetValidator().Validate(_validationSettings, cancellationToken);
                result.AppendResult(itemValidationResult);
                UpdateProjectItem(item, itemValidationResult);
            }
            finally
            {
                _progressTracker.IncrementDoneItems();
            }
        },cancellationToken);
        return result;
    }
    /// <summary>
    /// The signature ProjectValidationService uses to build a validator for each run.
    /// </summary>
    public delegate IProjectValidator Factory(IEnumerable<IValidable> validableItems, ValidationSettings validationSettings);
}
