/*
 * Selects items in Workday dropdowns by acting as a callback for the execution action service,
 * which calls back into OpenDropdownAsync and SelectOptionAsync. ExecuteAsync does nothing for
 * non-Workday pages; for a single select it lets SelectWebItemAsync open the dropdown and click an
 * option. For a multiselect it first reads the items already selected, and if none matches the
 * source text it tries a series of candidate texts taken from it, stopping at the first that
 * selects. For each candidate, OpenDropdownAsync types the text plus Enter into the field and
 * compares the selected items before and after, so it can tell when the page selected an item by
 * itself. _initialItems, _currentSourceText and _workdayConfig are set in ExecuteInternalAsync
 * before the service calls back, and the callbacks depend on them.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Engine.Models;
using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Utils;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Exceptions;

namespace UiPath.Semantic.Activities.Execution.Strategies
{
    [ExecutionStrategy("WorkdaySelectItemStrategy.V1")]
    internal class WorkdaySelectItemStrategy : IStrategy, IWebDropdownSelectCallback
    {
        private readonly IExecutionActionService _executionActionService;
        private readonly IDriverAsyncService _driverAsyncService;
        private readonly IDriverService _driverService;
        private readonly ITextItemMatchingService _textItemMatchingService;
        private readonly IServerConfigurationService _serverConfigurationService;
        private readonly Config _config;
        /// <summary>
        /// Loaded again from server configuration on every run; the selector getters at the end
        /// read it, so it is null until the first ExecuteInternalAsync call.
        /// </summary>
        private WorkdayConfig _workdayConfig;

        /// <summary>
        /// Texts of the items selected before a multiselect search starts; SearchAsync compares
        /// against them after each Enter.
        /// </summary>
        private string[] _initialItems;
        /// <summary>
        /// Candidate text for the current multiselect attempt, set in the loop before each
        /// SelectWebItemAsync call and read by SearchAsync; it is not reset between runs.
        /// </summary>
        private string _currentSourceText;

        public WorkdaySelectItemStrategy(
            IExecutionActionService executionActionService,
            IDriverAsyncService driverAsyncService,
            IDriverService driverService,
            ITextItemMatchingService textItemMatchingService,
            IConfigService configService,
            IServerConfigurationService serverConfigurationService)
        {
            _executionActionService = executionActionService;
            _driverAsyncService = driverAsyncService;
            _driverService = driverService;
            _textItemMatchingService = textItemMatchingService;
            _serverConfigurationService = serverConfigurationService;
            _config = configService.Get();
        }

        public bool ShouldWaitForRequestDebounce => false;

        public bool ClearBeforeTyping => true;

        public bool UsesItemVirtualization => false;

        /// <summary>
        /// Chooses by select type: a Select only opens the dropdown, and a MultiSelect types the
        /// current candidate as a search. Missing framework info or any other type gives Failed.
        /// </summary>
        async Task<DropdownOpenResult> IWebDropdownSelectCallback.OpenDropdownAsync(IExecutionContext context, string runId, CancellationToken token)
        {
            if (!context.TryGetFrameworkInfo<WorkdayFrameworkInfo>(out var info))
            {
                return DropdownOpenResult.Failed;
            }

            if (info.SelectType == WorkdaySelectType.Select)
            {
                return await OpenAsync(context, token);
            }

            if (info.SelectType == WorkdaySelectType.MultiSelect)
            {
                return await SearchAsync(context, token);
            }

            return DropdownOpenResult.Failed;
        }

        /// <summary>
        /// False means only that the page is not Workday. Once the framework is Workday, a failed
        /// selection is raised as FrameworkExecutionException and never returned as false.
        /// </summary>
        public async Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token)
        {
            if (context.GetFrameworkType() != DOMFrameworkType.Workday)
            {
                return false;
            }

            if (!await ExecuteInternalAsync(context, token))
            {
                throw new FrameworkExecutionException(DOMFrameworkType.Workday);
            }

            return true;
        }

        private async Task<bool> ExecuteInternalAsync(IExecutionContext context, CancellationToken token)
        {
            if (!context.TryGetFrameworkInfo<WorkdayFrameworkInfo>(out var info))
            {
                return false;
            }

            // Cleared so a list from an earlier run cannot carry into this one; the single-select
            // path leaves it null.
            _initialItems = null;
            var workdayConfig = await _serverConfigurationService.GetAsync<WorkdayConfig>(ServerConfigurationKey.WorkdayConfig, token);
            // A null server answer falls back to a default WorkdayConfig so the selector getters
            // always have an object to read.
            _workdayConfig = workdayConfig ?? new WorkdayConfig();
            token.ThrowIfCancellationRequested();

            var result = false;

            if (info.SelectType == WorkdaySelectType.Select)
            {
                result = await _executionActionService.SelectWebItemAsync(context, this, token);
                // Focus is cleared whether or not the selection succeeded.
                await ClearFocusAsync(context, token);
                return result;
            }

            var sourceText = context.Matching.SourceElement.Value;
            // A null result becomes an empty array, so the SequenceEqual in SearchAsync always
            // gets a non-null list to compare.
            _initialItems = await GetSelectedItemsAsync(context, token) ?? Array.Empty<string>();

            // we don't need to search if we have a perfect match
            if (_textItemMatchingService.GetNonSemanticMatch(sourceText, _initialItems) != null)
            {
                // don't change above valid exit point because we don't need to clear focus
                return true;
            }

            // Each candidate from GetNextSourceText, split on spaces, is stored in
            // _currentSourceText before SelectWebItemAsync runs, because that call reaches
            // SearchAsync through OpenDropdownAsync, which reads the field. The first successful
            // candidate ends the loop.
            foreach (var s in sourceText.GetNextSourceText(GenerateSourceDirection.Right2Left, ' '))
            {
                token.ThrowIfCancellationRequested();

                _currentSourceText = s;
                if (await _executionActionService.SelectWebItemAsync(context, this, token))
                {
                    result = true;
                    break;
                }
            }

            // Runs after the loop whether any candidate succeeded or none did.
            await ClearFocusAsync(context, token);

            return result;
        }

        /// <summary>
        /// Clicks the option only when it has at least one child whose multiselect-item-type
        /// attribute matches the regex [0|1]. Otherwise it returns false and clicks nothing.
        /// </summary>
        async Task<bool> IWebDropdownSelectCallback.SelectOptionAsync(IUiNodeX dropdownOption, IExecutionContext context, CancellationToken token)
        {
            const string multiselectListItemTypeAttribute = "data-uxi-multiselectlistitem-type";

            var options = await _driverService.GetChildrenAsync(
                dropdownOption,
                $"<webctrl {multiselectListItemTypeAttribute}='[0|1]' matching:{multiselectListItemTypeAttribute}= 'regex' />",
                cancellationToken: token);

            if (options is null || !options.Any())
            {
                return false;
            }

            return await _executionActionService.ClickAsync(dropdownOption, context.InputMethod, token);
        }

        private async Task<DropdownOpenResult> SearchAsync(IExecutionContext context, CancellationToken token)
        {
            var node = context.TargetNode;
            await _executionActionService.TryOpenDropDownAsync(context, token);
            token.ThrowIfCancellationRequested();
            // The popup id is read only after the open attempt, because the field may only get
            // that attribute once the popup exists.
            var popupId = await GetPopupIdAsync(node, token);
            token.ThrowIfCancellationRequested();

            // An empty popup id already makes WaitForPopupLoadingAsync return false, so this also
            // covers the case where no id was found.
            if (!await WaitForPopupLoadingAsync(context.TargetApp, popupId, token))
            {
                return DropdownOpenResult.Failed;
            }
            token.ThrowIfCancellationRequested();

            if (string.IsNullOrWhiteSpace(popupId))
            {
                return DropdownOpenResult.Failed;
            }

            var searchText = _currentSourceText;
            // An empty or whitespace candidate fails here before anything is typed into the field.
            if (string.IsNullOrWhiteSpace(searchText))
            {
                return DropdownOpenResult.Failed;
            }

            // The key token makes the typing submit the search; for example, a candidate "Jane
            // Doe" is typed as "Jane Doe[k(enter)]", after the field is cleared.
            searchText += "[k(enter)]";

            await _executionActionService.TypeAsync(
                context,
                searchText,
                TypeOptions.ClearBefore,
                // The ClickPosition is Top because the text when typed scrolls the Element
                // If the Click position is out of bounds, the Click will fail
                NPosition.Top,
                token: token);

            token.ThrowIfCancellationRequested();

            // waiting after the typing because the Enter take some time to be registered
            await WaitForPopupLoadingAsync(context.TargetApp, popupId, token);
            token.ThrowIfCancellationRequested();

            // GetSelectedItemsAsync never returns null, and the comparison is ordered. Any change
            // in count, text or order counts as an automatic selection: for example, initial ["A"]
            // and afterwards ["A","B"] gives AutoSelected.
            var localSelectedItems = await GetSelectedItemsAsync(context, token);

            if (!localSelectedItems.SequenceEqual(_initialItems))
            {
                return DropdownOpenResult.AutoSelected;
            }

            return DropdownOpenResult.Opened;
        }

        private async Task<DropdownOpenResult> OpenAsync(IExecutionContext context, CancellationToken token)
        {
            // Returns Failed when the open attempt fails and Opened otherwise; nothing is typed
            // for single selects.
            if (!await _executionActionService.TryOpenDropDownAsync(context, token))
            {
                return DropdownOpenResult.Failed;
            }

            token.ThrowIfCancellationRequested();
            return DropdownOpenResult.Opened;
        }

        /// <summary>
        /// Polls about every 10 ms until the attribute holds a non-blank value or the token is
        /// cancelled. Once an id is read it is kept, and if none appears in time the empty string
        /// is returned.
        /// </summary>
        private async Task<string> GetPopupIdAsync(IUiNodeX node, CancellationToken token)
        {
            var popupId = string.Empty;

            // validate the popup id. On some sites the field is set only after the popup opening is occured
            await Retry<bool>.DoAsync(
                 async () =>
                 {
                     await Task.Delay(10, token);
                     // Cancellation stops the polling by reporting success; callers then raise it
                     // with their own ThrowIfCancellationRequested.
                     if (token.IsCancellationRequested) return true;
                     if (string.IsNullOrWhiteSpace(popupId))
                     {
                         popupId = _driverService.GetAttribute<string>(node, UiNodeAttribute.From(GetPopupIdAttribute()));
                     }
                     return !string.IsNullOrWhiteSpace(popupId);
                 },
                 _config.Web.DropdownMaxLoadingTimeoutMs,
                 0,
                 33,
                 false);

            return popupId;
        }

        /// <summary>
        /// Waits first for the popup itself, then polls until the loading selector finds nothing.
        /// The result of that retry is discarded, so the method returns true even if a loading
        /// element is still present when polling ends.
        /// </summary>
        private async Task<bool> WaitForPopupLoadingAsync(IUiNodeX node, string popupId, CancellationToken token)
        {
            if (string.IsNullOrWhiteSpace(popupId)) return false;

            if (!await WaitForPopupAsync(node, popupId, token))
            {
                return false;
            }
            token.ThrowIfCancellationRequested();

            await Retry<bool>.DoAsync(
                async () =>
                {
                    await Task.Delay(10, token);
                    // Here cancellation makes the lambda return false; the
                    // ThrowIfCancellationRequested after the retry then raises it.
                    if (token.IsCancellationRequested) return false;
                    var elements = (await _driverAsyncService.MultiFindAsync(node,
                        new[]
                        {
                            new PartialSelectorData()
                            {
                                // A null selector from the config becomes an empty string rather
                                // than null.
                                Selector = GetPopupLoadingSelector(popupId) ?? string.Empty,
                                FindAll = false
                            }
                        }, NWaitForReady.Complete, NElementVisibility.Interactive, cancellationToken: token))
                    .FirstOrDefault().Value?.Matches?.Select(f => f.NodeX)?.ToArray();

                    // Loading counts as finished when no loading element is found, including when
                    // the find returns null.
                    return elements.IsNullOrEmpty();
                },
                _config.Web.DropdownMaxLoadingTimeoutMs,
                0,
                33,
                false);

            token.ThrowIfCancellationRequested();
            return true;
        }

        private async Task<bool> WaitForPopupAsync(IUiNodeX node, string popupId, CancellationToken token)
        {
            if (string.IsNullOrWhiteSpace(popupId)) return false;

            // A single find limited by DropdownMaxLoadingTimeoutMs; false when nothing matches the
            // popup selector.
            var popup = (await _driverAsyncService.MultiFindAsync(node,
                new[]
                {
                    new PartialSelectorData()
                    {
                        Selector = GetPopupSelector(popupId) ?? string.Empty,
                        FindAll = false
                    }
                },
            NWaitForReady.Complete,
            NElementVisibility.Interactive,
            _config.Web.DropdownMaxLoadingTimeoutMs,
            token))
            .FirstOrDefault().Value?.Matches?.Select(f => f.NodeX)?.ToArray();

            token.ThrowIfCancellationRequested();

            if (popup.IsNullOrEmpty()) return false;

            // we should wait a little bit after the popup is open until the data is loaded
            if (!_config.Settings.EnableFastExecution)
            {
                // Skipped when fast execution is enabled, which trades this settle time for speed.
                await Task.Delay(200, token);
            }

            return true;
        }

        private Task ClearFocusAsync(IExecutionContext context, CancellationToken token) 
            => _executionActionService.TryClearFocusAsync(context, token);

        /// <summary>
        /// Returns the visible inner text of every selected-item element in the order they were
        /// found, and an empty array when no element matches or no texts come back, so it never
        /// returns null.
        /// </summary>
        private async Task<string[]> GetSelectedItemsAsync(IExecutionContext context, CancellationToken token)
        {
            var elements = (await _driverAsyncService.MultiFindAsync(context.TargetNode,
                new[]
                {
                    new PartialSelectorData()
                    {
                        // The two config strings are joined with no separator, so the item
                        // selector continues the container selector and FindAll collects every
                        // match.
                        Selector = GetMultiSelectSelectionContainerSelector() + GetMultiSelectItemSelector(),
                        FindAll = true
                    }
                },
                NWaitForReady.Complete,
                NElementVisibility.Interactive,
                _config.Web.DropdownMaxLoadingTimeoutMs,
                token))
            .FirstOrDefault().Value?.Matches?.Select(f => f.NodeX)?.ToArray();

            if (elements.IsNullOrEmpty()) return Array.Empty<string>();

            token.ThrowIfCancellationRequested();
            var texts = await _driverService.GetAttributeAsync<string>(elements, UiNodeAttribute.HtmlVisibleInnerText);
            token.ThrowIfCancellationRequested();

            if (texts is null) return Array.Empty<string>();

            return texts.Select(f => f.Value).ToArray();
        }

        /// <summary>
        /// All of these read _workdayConfig and so may only be called after ExecuteInternalAsync
        /// has set it.
        /// </summary>
        private string GetMultiSelectSelectionContainerSelector() => _workdayConfig.MultiSelectSelectionContainerSelector;
        private string GetMultiSelectItemSelector() => _workdayConfig.MultiSelectItemSelector;
        private string GetPopupSelector(string id) => _workdayConfig.GetPopupSelector(id);
        private string GetPopupLoadingSelector(string id) => _workdayConfig.GetPopupLoadingSelector(id);
        private string GetPopupIdAttribute() => _workdayConfig.PopupIdAttribute;
    }
}
