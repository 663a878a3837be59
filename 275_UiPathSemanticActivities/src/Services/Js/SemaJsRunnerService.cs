/*
 * Exposes named functions from the SemaScripts embedded script set as typed async calls on UI
 * nodes. Each method hands the inherited RunJs a node, a script function name and, where needed,
 * an anonymous argument object, and gets back a value of the requested type. The functions cover
 * page data extraction, focus handling, NetSuite and SAP Fiori widgets, and stateful page
 * detectors for dropdowns, DOM mutations and calendars. These detectors are driven by separate
 * start, continue-check and end or read calls. Some methods create a GUID session id, send it to
 * the script and return it to the caller.
 */
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Services.Js;

namespace UiPath.Semantic.Activities.Services.Js
{
    internal class SemaJsRunnerService : JsRunnerService, ISemaJsRunnerService
    {
        /// <summary>
        /// Hands EmbeddedResource.SemaScripts to the base runner, so the function names used below
        /// refer to that script set.
        /// </summary>
        public SemaJsRunnerService(IDriverAsyncService driverDriverAsyncService, IEmbeddedResourceService resourceService)
            : base(driverDriverAsyncService, resourceService, EmbeddedResource.SemaScripts)
        { }

        /// <summary>
        /// Sends only the caller's session id; the returned label and the selection state of each
        /// item come entirely from the script's reply.
        /// </summary>
        public async Task<RadioGroupResult> DetectRadioGroupAsync(
            IUiNodeX radioNode,
            string sessionId)
        {
            return await RunJs<RadioGroupResult>(
                radioNode, "detectRadioGroup", new { sessionId });
        }

        public async Task<DOMWebData> SemanticExtractDataAsync(
            IUiNodeX rootNode,
            DOMFrameworkType frameworkType,
            int rootElementId,
            string sessionId,
            bool isInIFrame,
            int textElementsMaxLength,
            string[] attributesToCollect)
        {
            // Arguments go under the script's own names: isInIFrame is sent as detectFrames, and
            // frameworkType is sent as its integer value rather than its enum name. Renaming a C#
            // parameter changes nothing here, but renaming an anonymous property changes what the
            // script receives.
            return await RunJs<DOMWebData>(
                rootNode,
                "extractData",
                new
                {
                    sessionId,
                    attributesToCollect = attributesToCollect,
                    detectFrames = isInIFrame,
                    textElementsMaxLength,
                    rootElementId,
                    frameworkType = (int)frameworkType
                });
        }
        
        /// <summary>
        /// The reply is read as object and discarded; the task completes only after the script call
        /// returns.
        /// </summary>
        public async Task RemoveFocusFromActiveElement(IUiNodeX node)
        {
            await RunJs<object>(
                node,
                "removeFocusFromActiveElement");
        }

        /// <summary>
        /// Asks the script for the id of the element to focus, then searches for a webctrl with
        /// that id. For example, id 'x' gives &lt;webctrl id='x' /&gt;. The search starts from the
        /// node's frame parent, or from its top parent when there is no frame parent. Returns null
        /// when neither parent is found.
        /// </summary>
        public async Task<IUiNodeX> GetFocusTarget(IUiNodeX targetApp, IUiNodeX node)
        {
            var selectorId = await RunJs<string>(
                node, 
                "getFocusTargetElement");

            // The top-parent lookup runs only when the frame-parent lookup yields null, because ??
            // evaluates its right side only then.
            var searchNode = await DriverAsyncService.GetFrameParentAsync(node) ?? await DriverAsyncService.GetTopParentAsync(node);
            if (searchNode == null)
                return null;
            
            return await DriverAsyncService.FindFirstDescendantAsync(searchNode, $"<webctrl id='{selectorId}' />", true);
        }

        /// <summary>
        /// Runs in the isolated execution world and reads the reply directly as a DOMFrameworkType
        /// value.
        /// </summary>
        public async Task<DOMFrameworkType> GetFrameworkAsync(IUiNodeX node)
        {
            return await RunJs<DOMFrameworkType>(node, "detectFramework", executionWorld: UiInjectJsExecutionWorld.Isolated);
        }

        public async Task<WebInputInfo> GetFocusedInputInfo(IUiNodeX node)
        {
            return await RunJs<WebInputInfo>(
                node,
                "getFocusedInputInfo");
        }

        /// <summary>
        /// Every NetSuite call in this class names a function on netSuiteExecutor and runs in the
        /// isolated execution world.
        /// </summary>
        public async Task<NetSuitePopupDropdownState> GetNetSuitePopupDropdownState(IUiNodeX node)
        {
            return await RunJs<NetSuitePopupDropdownState>(
                node,
                "netSuiteExecutor.getPopupDropdownState",
                executionWorld: UiInjectJsExecutionWorld.Isolated);
        }

        public async Task<string[]> GetNetSuitePopupDropdownItems(IUiNodeX node, string runId)
        {
            return await RunJs<string[]>(
                node,
                "netSuiteExecutor.detectPopupDropdownItems",
                new { runId },
                executionWorld: UiInjectJsExecutionWorld.Isolated);
        }

        public async Task<string[]> GetNetSuiteDropdownItems(IUiNodeX node)
        {
            return await RunJs<string[]>(
                node,
                "netSuiteExecutor.detectDropdownItems",
                executionWorld: UiInjectJsExecutionWorld.Isolated);
        }

        /// <summary>
        /// Unlike the other NetSuite setters, this one reads the reply as a string. Only the exact
        /// text "true" gives true, so "True", null or any other reply gives false.
        /// </summary>
        public async Task<bool> SelectNetSuiteDropdownItem(IUiNodeX node, string value)
        {
            var result = await RunJs<string>(
                node,
                "netSuiteExecutor.selectDropdownItem",
                new { value },
                executionWorld: UiInjectJsExecutionWorld.Isolated);
            return result == "true";
        }

        public async Task<bool> SetNetSuiteRichTextValue(IUiNodeX node, string value)
        {
            return await RunJs<bool>(
                node,
                "netSuiteExecutor.setRichTextValue",
                new { value },
                executionWorld: UiInjectJsExecutionWorld.Isolated);
        }

        public async Task<string[]> GetNetSuiteMultiDropdownItems(IUiNodeX node)
        {
            return await RunJs<string[]>(
                node,
                "netSuiteExecutor.detectMultiDropdownItems",
                executionWorld: UiInjectJsExecutionWorld.Isolated);
        }

        public async Task<bool> SelectNetSuiteMultiDropdownItem(IUiNodeX node, string value)
        {
            return await RunJs<bool>(
                node,
                "netSuiteExecutor.selectMultiDropdownItem",
                new { value },
                executionWorld: UiInjectJsExecutionWorld.Isolated);
        }

        public async Task<bool> InitializeNetSuiteTable(IUiNodeX node)
        {
            return await RunJs<bool>(
                node,
                "netSuiteExecutor.initializeTable",
                executionWorld: UiInjectJsExecutionWorld.Isolated);
        }

        public async Task<bool> InitializeNetSuiteTableCell(IUiNodeX node, string column)
        {
            return await RunJs<bool>(
                node,
                "netSuiteExecutor.initializeTableCell",
                new { column },
                executionWorld: UiInjectJsExecutionWorld.Isolated);
        }

        public async Task<bool> SaveNetSuiteTableRow(IUiNodeX node)
        {
            return await RunJs<bool>(
                node,
                "netSuiteExecutor.saveTableRow",
                executionWorld: UiInjectJsExecutionWorld.Isolated);
        }

        public async Task<bool> IsNetSuiteTableChanged(IUiNodeX node)
        {
            return await RunJs<bool>(
                node,
                "netSuiteExecutor.isTableChanged",
                executionWorld: UiInjectJsExecutionWorld.Isolated);
        }

        /// <summary>
        /// Returns the RunJs task without awaiting it. Unlike IsSapFioriTableReady, it keeps the
        /// default execution world.
        /// </summary>
        public Task<bool> IsSapFioriBusy(IUiNodeX node)
        {
            return RunJs<bool>(
                node,
                "sapFioriExecutor.isBusy");
        }

        public Task<bool> IsSapFioriTableReady(IUiNodeX node)
        {
            return RunJs<bool>(
                node,
                "sapFioriExecutor.isTableReady",
                executionWorld: UiInjectJsExecutionWorld.Isolated);
        }

        /// <summary>
        /// markChildren defaults to true and is sent as the only argument.
        /// </summary>
        public async Task<bool> MarkElement(IUiNodeX executingTableNode, bool markChildren = true)
        {
            return await RunJs<bool>(
                executingTableNode,
                "markElement",
                new { markChildren });
        }

        public async Task<AutoAnchorResult> DetectAutoAnchor(IUiNodeX node, string sessionId)
        {
            return await RunJs<AutoAnchorResult>(
                node,
                "detectAutoAnchor",
                new { sessionId });
        }

        public async Task<TopLayerResult[]> GetTopLayerAsync(
            IUiNodeX rootNode,
            string sessionId)
        {
            return await RunJs<TopLayerResult[]>(
                rootNode,
                "detectTopLayer",
                new { sessionId });
        }
        
        /// <summary>
        /// Creates a new GUID on each call and sends it with useDetectionByLayout to start
        /// detection. The script's boolean reply is awaited but not inspected, so the id is
        /// returned whether or not detection started.
        /// </summary>
        public async Task<string> TryBeginWebSelect(IUiNodeX targetNode, bool useDetectionByLayout)
        {
            var sessionId = System.Guid.NewGuid().ToString();
            await RunJs<bool>(
                targetNode,
                "ariaDropdownDetector.StartDetection",
                new { sessionId, useDetectionByLayout });
            return sessionId;
        }
        
        /// <summary>
        /// Ends the aria dropdown detection and returns the strings the script replies with.
        /// </summary>
        public async Task<string[]> TryEndWebSelect(IUiNodeX targetNode)
        {
            return await RunJs<string[]>(
                targetNode,
                "ariaDropdownDetector.EndDetection");
        }

        /// <summary>
        /// The bool is sent bare rather than wrapped in an anonymous object, as in
        /// ShouldContinueWebDetection; the reply says whether polling should go on.
        /// </summary>
        public async Task<bool> ShouldContinueWebSelect(IUiNodeX targetNode, bool detectedWebRequests)
        {
            return await RunJs<bool>(
                targetNode,
                "ariaDropdownDetector.ShouldContinueDetection",
                detectedWebRequests);
        }
        
        public async Task<string[]> GetDetectedItems(IUiNodeX targetNode)
        {
            return await RunJs<string[]>(
                targetNode,
                "ariaDropdownDetector.GetDetectedItems");
        }
        
        public async Task<WebInputType> GetDropdownEditableElement(IUiNodeX targetNode)
        {
            return await RunJs<WebInputType>(
                targetNode,
                "ariaDropdownDetector.GetDropdownEditableElement");
        }

        public async Task<bool> HasDropdownExpanded(IUiNodeX targetNode)
        {
            return await RunJs<bool>(
                targetNode,
                "ariaDropdownDetector.HasDropdownExpanded");
        }
        
        /// <summary>
        /// mutationDetector is driven like the aria dropdown detector, through start,
        /// continue-check and end calls, but it takes no session id.
        /// </summary>
        public async Task<bool> TryStartWebDetection(IUiNodeX targetNode)
        {
            return await RunJs<bool>(
                targetNode,
                "mutationDetector.startDetection");
        }
        
        public async Task<bool> TryStopWebDetection(IUiNodeX targetNode)
        {
            return await RunJs<bool>(
                targetNode,
                "mutationDetector.endDetection");
        }

        public async Task<bool> ShouldContinueWebDetection(IUiNodeX targetNode, bool detectedWebRequests)
        {
            return await RunJs<bool>(
                targetNode,
                "mutationDetector.shouldContinueDetection",
                detectedWebRequests);
        }

        /// <summary>
        /// Sends a new GUID together with the day and returns that id when the script replies true,
        /// or null otherwise. For example, day 15 sends { sessionId, day = 15 }, and a false reply
        /// gives null.
        /// </summary>
        public async Task<string> DetectCalendarDay(IUiNodeX targetNode, int day)
        {
            var sessionId = System.Guid.NewGuid().ToString();
            return await RunJs<bool>(
                targetNode,
                "calendarDetector.detectCalendarDay",
                new { sessionId, day }) ? sessionId : null;
        }

        /// <summary>
        /// Follows the same session-id rule as DetectCalendarDay, but sends no day argument.
        /// </summary>
        public async Task<string> DetectCalendarLastDay(IUiNodeX targetNode)
        {
            var sessionId = System.Guid.NewGuid().ToString();
            return await RunJs<bool>(
                targetNode,
                "calendarDetector.detectCalendarLastDay",
                new { sessionId }) ? sessionId : null;
        }

        public async Task<string> GetInputDatepickerValue(IUiNodeX targetNode)
        {
            return await RunJs<string>(
                targetNode,
                "calendarDetector.getInputDatepickerValue");
        }

        public async Task<bool> IsElementVisibleInDocument(IUiNodeX targetNode)
        {
            return await RunJs<bool>(
                targetNode,
                "isVisible");
        }

        /// <summary>
        /// Returns the task unawaited, like IsSapFioriBusy.
        /// </summary>
        public Task<bool> ScrollIntoViewIfNeeded(IUiNodeX targetNode)
        {
            return RunJs<bool>(
                targetNode,
                "scrollIntoViewIfNeeded");
        }
    }
}
