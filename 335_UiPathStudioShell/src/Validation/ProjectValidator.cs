/*
 * Runs every validable item's validator concurrently under a loading form and turns the outcome
 * into a ValidationOperationResult. ValidateWithLoadingForm empties both result bags, then, inside
 * the form's callback, creates a ProgressTracker over the item count and awaits ValidateAllItems.
 * Each finished item updates its project item's validity and tooltip, can replace the overall
 * result with its own failing result, and advances progress. Cancellation becomes Cancelled and
 * any other exception becomes Failed. ErrorItems and ItemsToUpdate expose de-duplicated views of
 * the bags.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Shell.Validation
{
    internal class ProjectValidator : IProjectValidator
    {
        /// <summary>
        /// Concurrent bags, because items are added from validations that run at the same time.
        /// </summary>
        private readonly ConcurrentBag<IProjectItem> _errorItems = new ConcurrentBag<IProjectItem>();
        private readonly ConcurrentBag<IProjectItem> _itemsToUpdate = new ConcurrentBag<IProjectItem>();
        private readonly ILoadingFormService _loadingFormService;
        private readonly ConcurrentBag<IValidable> _validableItems;
        private readonly ValidationSettings _validationSettings;
        private ProgressTracker _progressTracker;

        public ProjectValidator(IEnumerable<IValidable> validableItems, ValidationSettings validationSettings,
            ILoadingFormService loadingFormService)
        {
            _loadingFormService = loadingFormService;
            // Copied into a bag once at construction, so the set of items validated is fixed from
            // here on.
            _validableItems = new ConcurrentBag<IValidable>(validableItems);
            _validationSettings = validationSettings;
        }

        /// <summary>
        /// Distinct removes repeats, such as when the same item appears twice among the validable
        /// items.
        /// </summary>
        public IEnumerable<IProjectItem> ErrorItems => _errorItems.Distinct();

        public IEnumerable<IProjectItem> ItemsToUpdate => _itemsToUpdate.Distinct();

        public async Task<ValidationOperationResult>
            ValidateWithLoadingForm()
        {
            // Both bags are emptied before each run, so the results reflect only the latest
            // validation.
            Clear(_errorItems);
            Clear(_itemsToUpdate);
            // The token source is handed to the loading form so cancelling there cancels the
            // validations; it is disposed once the form's task completes.
            using (var cts = new CancellationTokenSource())
            {
                return await _loadingFormService.ShowLoadingForm(
                    LocalizationResources.strings.ValidateProject_LoadingForm_Title,
                    async onProgressChanged =>
                    {
                        // Built fresh for each run with the current item count; ValidateAllItems
                        // dereferences it, so it must exist before that call.
                        _progressTracker = new ProgressTracker(onProgressChanged, _validableItems.Count);
                        ItemValidationResult result;
                        try
                        {
                            result = await ValidateAllItems(cts.Token);
                        }
                        catch (OperationCanceledException)
                        {
                            return new ValidationOperationResult(ValidationOperationStatus.Cancelled);
                        }
                        catch (Exception)
                        {
                            return new ValidationOperationResult(ValidationOperationStatus.Failed);
                        }
                        finally
                        {
                            // Cleared in finally, so it is reset whether the run completes, is
                            // cancelled or fails.
                            _progressTracker = null;
                        }

                        // This is either the initial valid result or the failing result of some
                        // item.
                        return result.AsValidationOperationResult();
                    },
                    cts, true);
            }
        }

        private static void Clear(ConcurrentBag<IProjectItem> concurrentBag)
        {
            // Drains the bag by taking items one at a time until it reports empty.
            while (!concurrentBag.IsEmpty)
            {
                concurrentBag.TryTake(out var _);
            }
        }

        private static async Task<ItemValidationResult> GetValidationResult(
            IValidable validableItem, ValidationSettings validationSettings,
            CancellationToken cancellationToken)
        {
            // Checked before calling the validator, so once cancellation is requested no further
            // validators are started.
            cancellationToken.ThrowIfCancellationRequested();
            var validationResult = await validableItem.GetValidator().Validate(validationSettings, cancellationToken);
            return validationResult;
        }

        private static bool IsItemUpdated(IProjectItem item, ItemValidationResult validationResult)
        {
            // If both validity and tooltip already match, nothing is written and the item is not
            // reported as changed.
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
            // Validables that are not project items are still validated but are not tracked in
            // either bag.
            if (!(item is IProjectItem projectItem))
                return;

            // A null result leaves the item untouched.
            if (validationResult == null)
                return;
            if (IsItemUpdated(projectItem, validationResult))
            {
                _itemsToUpdate.Add(projectItem);
            }

            // An invalid item is added to the error list whether or not its state changed in this
            // run.
            if (!validationResult.IsValid)
            {
                _errorItems.Add(projectItem);
            }
        }

        private async Task<ItemValidationResult> ValidateAllItems(CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Starts as a valid result, so a run with no items returns valid and never touches the
            // progress tracker.
            var result = new ItemValidationResult(true);
            // Select starts every validation at once, and ToArray forces them all to start.
            // Awaiting WhenAll rethrows an item's exception, which the caller maps to Cancelled or
            // Failed.
            await Task.WhenAll(_validableItems.Select(async item =>
            {
                cancellationToken.ThrowIfCancellationRequested();
                var itemValidationResult = await GetValidationResult(item, _validationSettings, cancellationToken);

                if (!itemValidationResult.IsValid)
                {
                    // Any failing result overwrites the shared result. With several failures,
                    // whichever assignment runs last wins, so which item's result is reported is
                    // not fixed.
                    result = itemValidationResult;
                }

                UpdateProjectItem(item, itemValidationResult);

                // Progress advances after the item is recorded; for example, 4 items report 25,
                // 50, 75 and 100.
                _progressTracker.IncrementDoneItems();
            }).ToArray());
            return result;
        }

        /// <summary>
        /// The factory signature takes only the items and the validation settings, so whatever
        /// builds the validator from it must supply the loading form service itself.
        /// </summary>
        public delegate IProjectValidator Factory(IEnumerable<IValidable> validableItems,
            ValidationSettings validationSettings);
    }
}
