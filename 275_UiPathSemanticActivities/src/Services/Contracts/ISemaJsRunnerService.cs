using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.UIAutomationNext.Services.Js;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// Runs the semantic scripts in the page of a browser node: radio groups, DOM data, framework widgets, dropdowns and date pickers.
    /// </summary>
    internal interface ISemaJsRunnerService
    {
        Task<RadioGroupResult> DetectRadioGroupAsync(IUiNodeX radioNode, string sessionId);

        Task<DOMWebData> SemanticExtractDataAsync(IUiNodeX rootNode, DOMFrameworkType frameworkType, int rootElementId, string sessionId, bool isInIFrame, int textElementsMaxLength, string[] attributesToCollect);

        Task RemoveFocusFromActiveElement(IUiNodeX node);

        Task<IUiNodeX> GetFocusTarget(IUiNodeX targetApp, IUiNodeX node);

        Task<DOMFrameworkType> GetFrameworkAsync(IUiNodeX node);

        Task<WebInputInfo> GetFocusedInputInfo(IUiNodeX node);

        Task<NetSuitePopupDropdownState> GetNetSuitePopupDropdownState(IUiNodeX node);

        Task<string[]> GetNetSuitePopupDropdownItems(IUiNodeX node, string runId);

        Task<string[]> GetNetSuiteDropdownItems(IUiNodeX node);

        Task<bool> SelectNetSuiteDropdownItem(IUiNodeX node, string value);

        Task<bool> SetNetSuiteRichTextValue(IUiNodeX node, string value);

        Task<string[]> GetNetSuiteMultiDropdownItems(IUiNodeX node);

        Task<bool> SelectNetSuiteMultiDropdownItem(IUiNodeX node, string value);

        Task<bool> InitializeNetSuiteTable(IUiNodeX node);

        Task<bool> InitializeNetSuiteTableCell(IUiNodeX node, string column);

        Task<bool> SaveNetSuiteTableRow(IUiNodeX node);

        Task<bool> IsNetSuiteTableChanged(IUiNodeX node);

        Task<bool> IsSapFioriBusy(IUiNodeX node);

        Task<bool> IsSapFioriTableReady(IUiNodeX node);

        Task<bool> MarkElement(IUiNodeX executingTableNode, bool markChildren = true);

        Task<TopLayerResult[]> GetTopLayerAsync(IUiNodeX rootNode, string sessionId);

        /// <summary>
        /// The label of the node as the page tells it, or null when the script finds none.
        /// </summary>
        Task<AutoAnchorResult> DetectAutoAnchor(IUiNodeX node, string sessionId);

        Task<string> TryBeginWebSelect(IUiNodeX targetNode, bool useDetectionByLayout);

        Task<string[]> TryEndWebSelect(IUiNodeX targetNode);

        Task<bool> ShouldContinueWebSelect(IUiNodeX targetNode, bool detectedWebRequests);

        Task<string[]> GetDetectedItems(IUiNodeX targetNode);

        Task<WebInputType> GetDropdownEditableElement(IUiNodeX targetNode);

        Task<bool> HasDropdownExpanded(IUiNodeX targetNode);

        Task<bool> TryStartWebDetection(IUiNodeX targetNode);

        Task<bool> TryStopWebDetection(IUiNodeX targetNode);

        Task<bool> ShouldContinueWebDetection(IUiNodeX targetNode, bool detectedWebRequests);

        Task<string> DetectCalendarDay(IUiNodeX targetNode, int day);

        Task<string> DetectCalendarLastDay(IUiNodeX targetNode);

        Task<string> GetInputDatepickerValue(IUiNodeX targetNode);

        Task<bool> IsElementVisibleInDocument(IUiNodeX targetNode);

        Task<bool> ScrollIntoViewIfNeeded(IUiNodeX targetNode);
    }
}
