/*
 * Carries out UI actions for semantic execution: clicking, typing, ticking checkboxes, clearing
 * focus, choosing from web dropdowns and picking days in web calendars. Each action works on the
 * target node held in an IExecutionContext. Several methods call RefreshTargetIfNeeded before and
 * after acting, which swaps an invalid TargetNode for the currently focused node, so the context
 * is shared, changing state. Web flows go through the JS runner in a fixed order: a begin or start
 * call, a polling loop built on Retry, then an end or stop call whose run id is used to find
 * marked elements by a data-uipath selector. Most actions catch exceptions, log them and return
 * false instead of throwing.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Logger;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Enums;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext;
using UiPath.UIAutomationNext.Utils;
using UiPath.UIAutomationNext.Contracts;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.UIAutomationNext.Exceptions;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Engine.Models;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.UIAutomationNext.Contracts.ActivityActions;
using UiPath.UIAutomationNext.Models.ActivityActions;
using IExecutionContext = UiPath.Semantic.Activities.Execution.Engine.Contracts.IExecutionContext;

namespace UiPath.Semantic.Activities.Execution.Services
{
    internal class ExecutionActionService : IExecutionActionService
    {
        /// <summary>
        /// Text longer than this is typed in pieces of this size for Simulate and Hardware input.
        /// The same value is also passed as the second argument of the two Retry&lt;bool&gt;.Do
        /// focus and visibility waits.
        /// </summary>
        const int TypeMaxTextLength = 500;

        private readonly IActivityActionService _activityActionService;
        private readonly ITaggedLogger _logger;
        private readonly IDriverBrowserService _driverBrowserService;
        private readonly IDriverService _driverService;
        private readonly ITextItemMatchingService _textMatchingService;
        private readonly IDriverAsyncService _driverAsyncService;
        private readonly ISemaJsRunnerService _jsRunner;
        private readonly IUiInputService _uiInputService;

        /// <summary>
        /// Read once in the constructor, so Settings.EnableFastExecution and the Web timeouts stay
        /// fixed for the life of this instance.
        /// </summary>
        private readonly Models.Config _config;

        public ExecutionActionService(
            IActivityActionService activityActionService,
            ITextItemMatchingService textItemMatchingService, 
            IDriverAsyncService driverAsyncService,
            IDriverService driverService,
            IDriverBrowserService driverBrowserService, 
            IConfigService configService,
            ISemaJsRunnerService jsRunner,
            ITaggedLoggerFactory factory,
            IUiInputService uiInputService)
        {
            _activityActionService = activityActionService;
            _driverService = driverService;
            _driverAsyncService = driverAsyncService;
            _driverBrowserService = driverBrowserService;
            _textMatchingService = textItemMatchingService;
            _jsRunner = jsRunner;
            _uiInputService = uiInputService;

            _config = configService.Get();

            // The logger comes from TryCreate. Later calls reach it through both _logger.Exception
            // and _logger?.Info.
            factory.TryCreate(nameof(ExecutionActionService), out _logger);
        }

        /// <summary>
        /// Opens a dropdown by clicking near its bottom-right corner and returns false on any
        /// exception, cancellation included, since OperationCanceledException is caught by the
        /// general handler.
        /// </summary>
        public async Task<bool> TryOpenDropDownAsync(IExecutionContext context, CancellationToken token)
        {
            try
            {
                RefreshTargetIfNeeded(context);

                // When the context holds click point info, its arrow offsets move the click onto
                // the dropdown arrow. Otherwise the click lands on the plain bottom-right position
                // with no offset.
                var clickData = context.TryGetClickPointInfo(out var info)
                    ? context.TargetNode.GetClickData(context.InputMethod, NPosition.BottomRight, info.ArrowOffsetX, info.ArrowOffsetY)
                    : context.TargetNode.GetClickData(context.InputMethod, NPosition.BottomRight);
                await _activityActionService.ClickAsync(clickData, token);
                // Checked before the second refresh, so a cancelled click ends as a logged
                // exception and a false result.
                token.ThrowIfCancellationRequested();

                // The click may rebuild or replace the element, so the target is checked again and
                // may become the focused node.
                RefreshTargetIfNeeded(context);
                return true;
            }
            catch (Exception e)
            {
                _logger.Exception(e);
                return false;
            }
        }

        /// <summary>
        /// Short form that clicks at BottomRight with no offset when TypeOptions.ClickBefore is
        /// set.
        /// </summary>
        public Task<bool> TypeAsync(IExecutionContext context, string value, TypeOptions options, CancellationToken token)
            => TypeAsync(context, value, options, NPosition.BottomRight, 0, token);

        /// <summary>
        /// Types value into the context target and returns true once every TypeIntoAsync call has
        /// completed. It returns false when a browser target is not an editable input, or when any
        /// step throws.
        /// </summary>
        public async Task<bool> TypeAsync(IExecutionContext context, string value, TypeOptions options, NPosition clickPosition, int offset = 0, CancellationToken token = default)
        {
            try
            {
                RefreshTargetIfNeeded(context);

                // The optional click uses the same offset on both axes. For example, offset 10
                // with TopLeft clicks 10 pixels right of and below the corner.
                if (options.HasFlag(TypeOptions.ClickBefore))
                {
                    var clickData = context.TargetNode.GetClickData(context.InputMethod, clickPosition, offset, offset);
                    await _activityActionService.ClickAsync(clickData, token);
                    token.ThrowIfCancellationRequested();
                    // The click can move focus or replace the node, so the target is refreshed
                    // before typing.
                    RefreshTargetIfNeeded(context);
                }

                // Outside browsers the field is emptied as a single line by the first type call.
                // In browsers clearing is done beforehand by ClearBrowserInputValue, so the type
                // call must not clear again.
                var emptyFieldMode = NEmptyFieldMode.SingleLine;
                if (context.IsBrowser)
                {
                    if (options.HasFlag(TypeOptions.ClearBefore))
                    {
                        await ClearBrowserInputValue(context, token);
                    }

                    emptyFieldMode = NEmptyFieldMode.None;
                    // This check runs even without ClearBefore. A browser target with no focused
                    // editable input after the short retry makes the method return false without
                    // typing.
                    var inputInfo = await TryGetFocusedInputInfoAsync(context.TargetNode, token);
                    if (inputInfo.Type == WebInputType.Invalid)
                    {
                        _logger?.Info?.Write("Target element is not editable");
                        return false;
                    }
                }

                const int maxDelayMs = 10;
                // SendWindowMessages types through window messages whatever the context's input method is.
                var inputMethod = options.HasFlag(TypeOptions.SendWindowMessages) ? InputMethod.SendWindowMessages : context.InputMethod;
                // Chunking only applies to Simulate and Hardware input. For example, 1200
                // characters are sent as pieces of 500, 500 and 200, with a 10 ms pause after each
                // piece.
                if (value.Length > TypeMaxTextLength && inputMethod is InputMethod.Simulate or InputMethod.Hardware)
                {
                    foreach (var chunk in value.Chunk(TypeMaxTextLength))
                    {
                        var typeIntoData = context.TargetNode.GetTypeIntoData(inputMethod, chunk, emptyFieldMode, NClickMode.DoFallback, NPosition.BottomRight);
                        await _activityActionService.TypeIntoAsync(typeIntoData, token);
                        await Task.Delay(TimeSpan.FromMilliseconds(maxDelayMs), token);
                        token.ThrowIfCancellationRequested();
                        // Only the first piece may empty the field. Later pieces use None so they
                        // do not wipe the text already typed.
                        emptyFieldMode = NEmptyFieldMode.None;
                    }
                }
                else
                {
                    // Text of up to 500 characters, or any length with another input method, is
                    // sent in one call.
                    var typeIntoData = context.TargetNode.GetTypeIntoData(inputMethod, value, emptyFieldMode, NClickMode.DoFallback, NPosition.BottomRight);
                    await _activityActionService.TypeIntoAsync(typeIntoData, token);
                }
                
                return true;
            }
            catch (Exception e)
            {
                _logger.Exception(e);
                return false;
            }
        }
        
        /// <summary>
        /// Empties a focused browser input before typing. It does nothing when no editable input
        /// can be found or the input already has no value.
        /// </summary>
        private async Task ClearBrowserInputValue(IExecutionContext context, CancellationToken token)
        {
            var inputInfo = await TryGetFocusedInputInfoAsync(context.TargetNode, token);
            token.ThrowIfCancellationRequested();

            // When no editable input is focused, it tries deleting a chosen item inside the target
            // with the Del key, then reads the focused input again.
            if (inputInfo.Type == WebInputType.Invalid && await TryClearInputItemAsync(context, token))
            {
                inputInfo = await TryGetFocusedInputInfoAsync(context.TargetNode, token);
            }

            if (inputInfo.Type == WebInputType.Invalid)
            {
                return;
            }

            token.ThrowIfCancellationRequested();

            if (inputInfo.Value.IsNullOrEmpty())
            {
                return;
            }

            // Text areas skip the single-line clear and go straight to the multi-line clear below.
            var clearMode = NEmptyFieldMode.SingleLine;
            if (inputInfo.Type == WebInputType.TextArea)
            {
                clearMode = NEmptyFieldMode.MultiLine;
            }

            // One 10 second timeout token, linked to the caller's token, is shared by both Clear
            // calls, so their total time is bounded by it.
            var timeoutToken = new TimeoutToken(10_000, token);
            // After a single-line clear the value is read again. If text is still present, the
            // multi-line clear below acts as a fallback.
            if (clearMode == NEmptyFieldMode.SingleLine)
            {
                _uiInputService.Clear(context.TargetNode, context.InputMethod, NEmptyFieldMode.SingleLine, true, timeoutToken);
                inputInfo = await TryGetFocusedInputInfoAsync(context.TargetNode, token);
            }

            if (!inputInfo.Value.IsNullOrEmpty())
            {
                _uiInputService.Clear(context.TargetNode, context.InputMethod, NEmptyFieldMode.MultiLine, true, timeoutToken);
            }
        }

        /// <summary>
        /// Clicks the node's bottom-right position with no offset.
        /// </summary>
        public async Task<bool> ClickAsync(IUiNodeX node, InputMethod inputMethod, CancellationToken token)
        {
            return await ClickAsync(node, inputMethod, NPosition.BottomRight, 0, 0, token);
        }

        /// <summary>
        /// Returns false only for a null node. Exceptions from the click are not caught here,
        /// unlike most other actions in this class.
        /// </summary>
        public async Task<bool> ClickAsync(IUiNodeX node, InputMethod inputMethod, NPosition offsetPosition, float offsetX, float offsetY, CancellationToken token)
        {
            if (node == null)
            {
                return false;
            }

            var clickData = node.GetClickData(inputMethod, offsetPosition, offsetX, offsetY);
            await _activityActionService.ClickAsync(clickData, token);
            return true;
        }

        /// <summary>
        /// Moves focus away from the target. Browsers use a JS-located element that is hovered;
        /// other targets get an instant click 5 pixels up and left of an element's top-left corner.
        /// Exceptions are logged and never rethrown.
        /// </summary>
        public async Task TryClearFocusAsync(IExecutionContext context, CancellationToken token)
        {
            try
            {
                /* Try clear focus for browser via JS */
                if (context.IsBrowser)
                {
                    // When the JS runner returns an element, a smooth hover over it is the whole
                    // action and the click-outside path is skipped.
                    var targetElement = await _jsRunner.GetFocusTarget(context.TargetApp, context.TargetNode);
                    if (targetElement != null)
                    {
                        await _activityActionService.ClickAsync(new ClickData()
                        {
                            ClickType = NClickType.Hover,
                            InputMethod = context.InputMethod,
                            MouseButton = NMouseButton.Left,
                            NodeX = targetElement,
                            CursorMotionType = CursorMotionType.Smooth,
                        }, token);
                        return;
                    }
                }
                
                /* Click outside of a focused element to clear the focus */
                var node = context.TargetNode;
                // With a label present, the two rectangles are fetched in one call to decide
                // whether the label is the better node to click outside of.
                if (context.LabelNode != null)
                {
                    var dict = await _driverService.GetBulkPositionAsync(new[] { context.TargetNode, context.LabelNode }, false);
                    if (dict.TryGetValue(context.TargetNode, out var targetRect) && dict.TryGetValue(context.LabelNode, out var labelRect))
                    {
                        if (!targetRect.IsEmpty && !labelRect.IsEmpty)
                        {
                            // The candidate point is 5 pixels up and left of the label's top-left
                            // corner, the same spot the click below uses.
                            var point = NPosition.TopLeft.From(labelRect);
                            point.Offset(-5,-5);

                            // If that point lies outside the target's rectangle, clicking near the
                            // label will not land on the target, so the label becomes the click
                            // node. Otherwise the target stays the click node.
                            if (!targetRect.Contains(point))
                            {
                                node = context.LabelNode;
                            }
                        }
                    }
                }
                
                if (node == null)
                {
                    return;
                }

                // The focused node is recorded before the click only when fast execution is off,
                // because it is needed only for the wait that follows.
                IUiNodeX lastFocusedNode = null;
                if (!_config.Settings.EnableFastExecution)
                {
                    lastFocusedNode = _driverService.GetFocusedNode();
                }
                
                var clickData = node.GetClickData(context.InputMethod, NPosition.TopLeft, -5, -5, CursorMotionType.Instant);
                await _activityActionService.ClickAsync(clickData, token);
                token.ThrowIfCancellationRequested();
                
                // Polls the focused node until it differs from the one recorded before the click,
                // so later steps see the new focus.
                if (!_config.Settings.EnableFastExecution)
                {
                    /* Wait until focus changes */
                    Retry<bool>.Do(() =>
                    {
                        var focusedNode = _driverService.GetFocusedNode();
                        return !_driverService.AreEqual(focusedNode, lastFocusedNode);
                    },
                    TypeMaxTextLength);
                }
            }
            catch (Exception e)
            {
                _logger.Exception(e);
            }
        }

        /// <summary>
        /// Selects an item in a web dropdown. The callback opens the list, items are detected
        /// through JS, a semantic match picks one, and the callback selects it. Throws
        /// InvalidOperationException for non-browser contexts.
        /// </summary>
        public async Task<bool> SelectWebItemAsync(
            IExecutionContext context, 
            IWebDropdownSelectCallback callback, 
            CancellationToken token)
        {
            if (!context.IsBrowser)
            {
                throw new InvalidOperationException();
            }

            var result = await TryGetWebItemsAsync(context, callback, token);
            token.ThrowIfCancellationRequested();

            // A result flagged as auto-selected means opening the dropdown already chose the
            // value, so no matching is needed.
            if (result != null && result.HasAutoSelected)
            {
                return true;
            }
            
            // Items and run id are null when detection failed or threw. The input type is still
            // cached from the result before the method returns false below.
            var items = result?.Items;
            var runId = result?.Id;
            
            /* Attempt to cache input type */
            CacheInputTypeIfNeeded(context, result);

            if (items == null || items.Length == 0 || string.IsNullOrWhiteSpace(runId))
            {
                return false;
            }
            
            // Finds the on-page element for the best-matching item text by its run id and index.
            var itemToSelect = await GetWebItemToSelectAsync(context, result.Id, result.Items, token);
            token.ThrowIfCancellationRequested();
            
            if (itemToSelect == null)
            {
                return false;
            }

            var success = await callback.SelectOptionAsync(itemToSelect, context, token);
            token.ThrowIfCancellationRequested();

            // With fast execution off, it waits until the chosen item is no longer visible, taking
            // that as the sign that the list has closed.
            if (success && !_config.Settings.EnableFastExecution)
            {
                Retry<bool>.Do(() => !_driverService.IsVisible(itemToSelect), TypeMaxTextLength);
            }

            token.ThrowIfCancellationRequested();
            return success;
        }
        
        /// <summary>
        /// Clicks a checkbox once and always returns true. It does not read the checked state, so a
        /// box that is already ticked is clicked again.
        /// </summary>
        public async Task<bool> CheckAsync(IExecutionContext context, CancellationToken token)
        {
            // For browser, use top left position since there is a probability that the checkbox is a webctrl with 
            // a selector that does not match the checkbox area
            var position = NPosition.BottomRight;
            var result = Point.Empty;
            if (context.IsBrowser)
            {
                position = NPosition.TopLeft;
                // In browsers the click sits 2 pixels from the left edge and halfway down. For
                // example, a 20 pixel high element is clicked at (2, 10) from its top-left;
                // without a size the offset stays (2, 2).
                result = new Point(2, 2);

                var elementSize = _driverService.GetSize(context.TargetNode);
                if (elementSize.HasValue)
                {
                    result.Y = elementSize.Value.Height / 2;
                }
            }

            var clickData = context.TargetNode.GetClickData(context.InputMethod, position, result.X, result.Y);
            await _activityActionService.ClickAsync(clickData, token);
            return true;
        }

        /// <summary>
        /// Picks a date in a web calendar. When a date is given, it first types the formatted date
        /// into the input, then clicks the detected day element. A null date clicks the calendar's
        /// last day. Returns false for non-browser contexts or when the calendar or day cannot be
        /// used.
        /// </summary>
        public async Task<bool> TryExecuteDatepickerUsingCalendarAsync(IExecutionContext context, DateTime? dateTime, CancellationToken token)
        {
            if (!context.IsBrowser)
            {
                return false;
            }
            
            var targetNode = context.TargetNode;
            var inputMethod = context.InputMethod;
            
            // Detection starts before the blur click so the calendar's reaction to that click and
            // to the following focus is observed.
            await _jsRunner.TryStartWebDetection(targetNode);
            await ClickAsync(targetNode, inputMethod, NPosition.BottomLeft, -5, 5, token); /* Remove focus from the input element to trigger input recalculation */

            if (dateTime != null)
            {
                /* Focus the input element by clicking on it if it is lost and wait for a calendar to reappear */
                var inputInfo = await TryGetFocusedInputInfoAsync(targetNode, token);
                if (inputInfo.Type != WebInputType.Input) /* Click only once */
                {
                    await ClickAsync(targetNode, inputMethod, token);
                }

                inputInfo = await TryGetFocusedInputInfoAsync(targetNode, token);
                // If the input still is not focused after one click, the typing path is abandoned.
                bool reopenDatePicker = inputInfo.Type != WebInputType.Input;
                if (!reopenDatePicker)
                {
                    string dateTimeValue = string.Empty;
                    // Typing needs date format info on the matched target element. Without it, or
                    // when formatting fails, the method takes the same exit as a lost focus.
                    if (context.Matching.TargetElement.TryGetDateTimeInfo(out var info) 
                        && info.FormatInfo != null 
                        && DateTimeHelper.TryGetDateStringFromDateTime(dateTime.Value, info.FormatInfo, out dateTimeValue))
                    {
                        // The typed text is cleared first and the click lands 10 pixels in from
                        // the top-left corner. The method then goes on to wait for the calendar
                        // and click the day as well.
                        await TypeAsync(context, dateTimeValue, TypeOptions.ClearBefore, NPosition.TopLeft, offset: 10, token);
                    }
                    else
                    {
                        reopenDatePicker = true;
                    }
                }

                // This exit stops detection and clears focus before returning false, so no
                // detection run is left active.
                if (reopenDatePicker)
                {
                    await _jsRunner.TryStopWebDetection(targetNode);
                    await TryClearFocusAsync(context, token);
                    return false;
                }
            }
            
            // Waits until the JS runner reports detection has settled, up to the configured
            // calendar loading timeout.
            await WaitForDetectionAsync(targetNode, _config.Web.CalendarMaxLoadingTimeoutMs, token);
            
            // A null date looks for the last day of the shown month; otherwise it looks for the
            // given day number. The returned run id marks the day element in the page.
            var runId = dateTime == null
                ? await _jsRunner.DetectCalendarLastDay(targetNode)
                : await _jsRunner.DetectCalendarDay(targetNode, dateTime.Value.Day);
            await _jsRunner.TryStopWebDetection(targetNode);
            
            // A null or empty run id, or no matching element, ends with focus cleared and a false
            // result.
            var dayElement = await FindWebDayElementAsync(targetNode, runId, token);
            if (dayElement == null)
            {
                await TryClearFocusAsync(context, token);
                return false;
            }

            await ClickAsync(dayElement, inputMethod, token);
            await TryClearFocusAsync(context, token);
            return true;
        }

        /// <summary>
        /// Polls the JS runner for the focused input about every 33 ms for up to 50 ms, stopping
        /// early once the type is not Invalid.
        /// </summary>
        private async Task<WebInputInfo> TryGetFocusedInputInfoAsync(IUiNodeX targetNode, CancellationToken token)
        {
            // Starts as Invalid with an empty value, so a retry that never succeeds returns a
            // not-editable result instead of null.
            var inputInfo = new WebInputInfo() { Type = WebInputType.Invalid, Value = string.Empty };
            await Retry<bool>.DoAsync(async () =>
            {
                // Cancellation ends the retry loop at once; the throw after the loop then reports
                // it to the caller.
                if (token.IsCancellationRequested)
                {
                    return true;
                }
                
                inputInfo = await _jsRunner.GetFocusedInputInfo(targetNode);
                return inputInfo.Type != WebInputType.Invalid;
            }, 
            maxTimeoutMs: 50, 
            maxRetryMs: 33,
            throwException: false);
            token.ThrowIfCancellationRequested();
            return inputInfo;
        }

        /// <summary>
        /// Deletes an item chosen inside the target, such as a token, by pressing Del in the
        /// focused node. It returns true only after the key has been sent.
        /// </summary>
        private async Task<bool> TryClearInputItemAsync(IExecutionContext context, CancellationToken token)
        {
            try
            {
                // A blank expected value means there is nothing selected to remove, so no key is
                // sent.
                if (string.IsNullOrWhiteSpace(context.Matching.TargetElement.Value))
                {
                    return false;
                }
                
                var descendant = _driverService.GetFocusedNode();
                if (descendant == null)
                {
                    return false;
                }
                
                var dict = await _driverService.GetBulkPositionAsync(new[] { context.TargetNode, descendant }, false);
                if (!dict.TryGetValue(context.TargetNode, out var ancestorRect) 
                    || !dict.TryGetValue(descendant, out var descendantRect))
                {
                    return false;
                }

                // The focused node must lie fully inside the target's rectangle. This keeps the
                // Del key from reaching an unrelated element.
                if (!ancestorRect.Contains(descendantRect))
                {
                    return false;
                }
                    
                var typeIntoData = descendant.GetTypeIntoData(context.InputMethod, SpecialKey.Del.GetAsText(), NEmptyFieldMode.None, NClickMode.DoFallback, NPosition.BottomRight);
                await _activityActionService.TypeIntoAsync(typeIntoData, token);
                    
                // If the key press removed or hid the target, the stale node is dropped before
                // RefreshTargetIfNeeded runs.
                if (!_driverService.IsVisible(context.TargetNode))
                {
                    context.TargetNode = null;
                }

                RefreshTargetIfNeeded(context);
                return true;
            }
            catch (Exception e)
            {
                _logger.Exception(e);
                return false;
            }
        }

        private bool TryGiveFocusToElement(IUiNodeX targetNode, out IUiNodeX focusedNode)
        {
            focusedNode = null;
            if (!_driverService.SetFocus(targetNode))
            {
                return false;
            }

            focusedNode = _driverService.GetFocusedNode();
            if (focusedNode == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Keeps the context usable after actions that rebuild the page: an invalid target is
        /// replaced by whatever node now has focus.
        /// </summary>
        public void RefreshTargetIfNeeded(IExecutionContext context)
        {
            if (!_driverService.IsValid(context.TargetNode))
            {
                context.TargetNode = _driverService.GetFocusedNode();
            }
        }
        
        /// <summary>
        /// Opens the dropdown through the callback and polls until items have loaded, then returns
        /// the detected item texts with the run id. It returns null when opening fails or an error
        /// other than the rethrown COM code occurs.
        /// </summary>
        private async Task<WebDropDownDetectionResult?> TryGetWebItemsAsync(
            IExecutionContext context,
            IWebDropdownSelectCallback callback, 
            CancellationToken token)
        {
            try
            {
                /* Allow web/ctrl items in the async web frame searches */
                using var webRequestMonitor = new WebRequestsMonitorScope(_driverBrowserService, context.TargetApp);

                // A missing FormElementType counts as Input. Only Dropdown is passed to the JS
                // runner as a combo box.
                var isComboBox = context.TypedBag.Get("FormElementType", Execution.Engine.Models.FormElementType.Input) 
                                            == Execution.Engine.Models.FormElementType.Dropdown;

                // The run id from this begin call identifies the marked items; every exit after it
                // calls TryEndWebSelect.
                var runId = await _jsRunner.TryBeginWebSelect(context.TargetNode, isComboBox);           
                var openResult = await callback.OpenDropdownAsync(context, runId, token);

                RefreshTargetIfNeeded(context);
                    
                var targetNode = context.TargetNode;
                if (openResult == DropdownOpenResult.AutoSelected)
                {
                    _logger?.Info?.Write("TryGetWebItemsAsync:: Dropdown auto selected.");
                    await _jsRunner.TryEndWebSelect(targetNode);
                    return new WebDropDownDetectionResult(runId, Array.Empty<string>(),false, true);
                }

                // A failed open ends the JS select session and returns null, which
                // SelectWebItemAsync treats as no items.
                if (openResult == DropdownOpenResult.Failed)
                {
                    _logger?.Info?.Write("TryGetWebItemsAsync:: Failed to open dropdown.");
                    await _jsRunner.TryEndWebSelect(targetNode);
                    return null;
                }
                
                // Records whether any web request was seen during polling; the flag is passed into
                // the result and logged when polling stops.
                var isWebRequestDetected = false;
                var maxTimeoutMs = _config.Web.DropdownMaxLoadingTimeoutMs;
                var debounceTimeoutMs = _config.Web.DropdownMinLoadingTimeoutMs;
                var stopwatch = Stopwatch.StartNew();
                var iterationCount = 0;
                var shouldWaitForRequestDebounce = callback.ShouldWaitForRequestDebounce;
                
                /* [Manual/Automatic] Repeat until the request timeout has passed or we know for sure that items have loaded */
                await Retry<bool>.DoAsync(async () =>
                {
                    iterationCount++;
                    
                    token.ThrowIfCancellationRequested();
                    await Task.Delay(10, token);

                    // With non-virtualized lists, an exact text match among the items detected so
                    // far ends polling early, without waiting for loading to finish.
                    if (!callback.UsesItemVirtualization && await HasExactMatchAsync(context))
                    {
                        return true;
                    }
                    
                    /* Determine whether the application is still loading items */
                    var hasAnyWebRequestsInFlight = webRequestMonitor.HasAnyWebRequestsInFlight();
                    if (hasAnyWebRequestsInFlight)
                    {
                        isWebRequestDetected = true;
                    }

                    // The JS runner decides, given whether requests are still in flight, whether
                    // items may still be changing.
                    var shouldContinue = await _jsRunner.ShouldContinueWebSelect(targetNode, hasAnyWebRequestsInFlight);
                    
                    /* Continue collecting and checking items */
                    if (shouldContinue)
                    {
                        return false;
                    }

                    /* The above shouldContinue check often returns false before the actual web request is sent out.
                       As a result, we are not confident that GetDetectedItems will contain all exact items yet.
                       To ensure that all detected items contain exact match, we skip an iteration and collect the data again
                       if the required minimum detection time has not passed. */
                    if (shouldWaitForRequestDebounce && stopwatch.ElapsedMilliseconds < debounceTimeoutMs)
                    {
                        // For example, with a 500 ms minimum and JS saying stop at 120 ms, polling
                        // goes on until 500 ms have passed since the dropdown opened.
                        return false;
                    }

                    _logger?.Info?.Write($"Stop item detection: isWebRequestDetected: {isWebRequestDetected}, elapsedMs: {stopwatch.ElapsedMilliseconds}, iterationCount: {iterationCount}");
                    return true;
                },
                maxTimeoutMs,
                maxRetryMs: 33,
                throwException: false);
                
                // Ending the select session returns the final item texts; this also runs when the
                // outer retry timed out.
                var items = await _jsRunner.TryEndWebSelect(targetNode);
                return new WebDropDownDetectionResult(runId, items, isWebRequestDetected, false);
            }
            catch (UiAutomationException ex) when (ex.ComExceptionErrorCode == 0x800402E3u)
            {
                // This one COM error code is passed to the caller instead of being logged and
                // turned into null.
                throw;
            }
            catch (Exception e)
            {
                _logger.Exception(e);
            }
            
            return null;
        }

        /// <summary>
        /// Maps the best semantic match among the item texts to its on-page element. It returns
        /// null when there are no items, no match, or the element is not found.
        /// </summary>
        private async Task<IUiNodeX> GetWebItemToSelectAsync(IExecutionContext context, string runId, string[] items, CancellationToken token)
        {
            if (items.IsNullOrEmpty())
            {
                return null;
            }
            
            /* Find item which has the most similarity with the text query */
            var request = context.CreateValueMatchingRequest(items);
            var semanticMatch = await _textMatchingService.GetSemanticMatchAsync(request, token);
            if (string.IsNullOrWhiteSpace(semanticMatch))
            {
                _logger?.Info?.Write("Items detected but no match found.");
                return null;
            }
            
            // The search root is the target's frame parent, or the whole app when there is none.
            var drilledInMostDescendant = _driverService.GetFrameParent(context.TargetNode) ?? context.TargetApp;
                    
            // The index must match exactly, because it is part of the id the JS runner gave the
            // item.
            var semanticMatchIndex = Array.IndexOf(items, semanticMatch);
            if (semanticMatchIndex == -1)
            {
                return null;
            }
            
            // For example, run id "r1" and match index 2 give the id "r1:2".
            var dataItemId = $"{runId}:{semanticMatchIndex}";
            var itemIdSelector = new PartialSelectorData()
            {
                FindAll = false,
                Selector = "<webctrl data-uipath-semantic-item-id='" + dataItemId + "' />"
            };
            
            // A zero timeout makes this a single lookup for a visible element, with no waiting.
            var itemDictionary = await _driverAsyncService.MultiFindAsync(
                drilledInMostDescendant,
                new[] { itemIdSelector },
                NWaitForReady.Complete,
                NElementVisibility.Visible, 
                maxTimeoutMs: 0, token);

            return itemDictionary.GetNodes()?.FirstOrDefault();
        }
        
        /// <summary>
        /// Compares the source element's value with the items detected so far using non-semantic
        /// matching; any non-null result counts as a match.
        /// </summary>
        private async Task<bool> HasExactMatchAsync(IExecutionContext context)
        {
            var itemsBeingLoaded = await _jsRunner.GetDetectedItems(context.TargetNode);
            var result = _textMatchingService.GetNonSemanticMatch(context.Matching.SourceElement.Value, itemsBeingLoaded);
            return result != null;
        }

        /// <summary>
        /// Records in the typed bag whether an Input element behaved as an autocomplete or a
        /// standard field, based on the dropdown detection result.
        /// </summary>
        private static void CacheInputTypeIfNeeded(IExecutionContext context, WebDropDownDetectionResult? result)
        {
            // Nothing is cached without a result, or when the element type is already something
            // other than Input.
            if (result == null || context.TypedBag.Get("FormElementType", Execution.Engine.Models.FormElementType.Input) != Execution.Engine.Models.FormElementType.Input)
            {
                return;
            }
            
            var hasItems = !result.Items.IsNullOrEmpty();
            if (hasItems)
            {
                context.TypedBag.Set("FormInputType", Execution.Engine.Models.FormInputType.Autocomplete, true);
            }
            // No items together with a non-lazy result marks the field Standard. No items with a
            // lazy result leaves the bag as it was.
            if (!hasItems && !result.IsLazy)
            {
                context.TypedBag.Set("FormInputType", Execution.Engine.Models.FormInputType.Standard, true);
            }
        }
        
        /// <summary>
        /// Finds the calendar day element marked by the given run id inside the target's frame.
        /// Returns null for an empty run id or when there are no matches.
        /// </summary>
        private async Task<IUiNodeX> FindWebDayElementAsync(IUiNodeX targetNode, string runId, CancellationToken token)
        {
            if (string.IsNullOrEmpty(runId))
            {
                return null;
            }
            
            var calendarSelector = new PartialSelectorData()
            {
                FindAll = false,
                Selector = "<webctrl data-uipath-calendar-day='" + runId + "' />"
            };
            var drilledInMostDescendant = await _driverAsyncService.GetFrameParentAsync(targetNode);
            // Visibility is None here, unlike the dropdown item search, so a day element is found
            // even if not reported visible.
            var dayDict = await _driverAsyncService.MultiFindAsync(drilledInMostDescendant, new []{ calendarSelector }, NWaitForReady.Complete, NElementVisibility.None, 0, token);
            
            var value = dayDict?.Values.FirstOrDefault();
            if (value?.Matches == null)
            {
                return null;
            }
            
            if (value.Matches.IsNullOrEmpty())
            {
                return null;
            }
            
            var matchNodes = value.Matches.Select(f => f.NodeX).ToArray();
            
            // Only the first match is used; the array always has at least one node because empty
            // matches returned earlier.
            return matchNodes[0];
        }
        
        /// <summary>
        /// Polls the JS runner about every 10 ms until it reports detection has stopped, or until
        /// maxTimeoutMs passes. It never throws on timeout, only on cancellation.
        /// </summary>
        private async Task WaitForDetectionAsync(IUiNodeX targetNode, int maxTimeoutMs, CancellationToken token)
        {
            await Retry<bool>.DoAsync(async () =>
            {
                token.ThrowIfCancellationRequested();
                
                await Task.Delay(10, token);
                // Returns true while detection is still running, so the negation ends the wait
                // once it is done.
                var isWindowBeingDetected = await _jsRunner.ShouldContinueWebDetection(targetNode, false);
                return !isWindowBeingDetected;
            },
            maxTimeoutMs,
            maxRetryMs: 33,
            throwException: false);
        }
    }
}
