/*
 * Screen-selection provider that filters and refreshes what the user picks during semantic
 * selection. A pick from the base provider is dropped when it belongs to the running process or to
 * an ignored application. Over an ignored application the selection UI is also hidden and listen
 * mode turned on. The mouse-move handler hooked up in GetHelperControl then keeps re-running the
 * pick, so the UI comes back once the pointer leaves that application. GetHelperControl must run
 * before a pick reaches these checks, because they read the selection interaction it stores.
 * Regions under 70 pixels in either dimension are refused, and the live-position methods ask the
 * driver, in one bulk call, where the selected elements are now.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Core;
using UiPath.Core.Activities.Design.Services.Selection;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Recorder;
using UiPath.Shared.Recorder.Contracts;
using UiPath.Shared.Recorder.Design.Contracts;
using UiPath.Shared.Recorder.Design.ViewModels.Contracts;
using UiPath.Shared.Recorder.Enums;
using UiPath.UIAutomationNext.Activities.Design.Recorder;
using UiPath.UIAutomationNext.Activities.Design.Services;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Recorder.Contracts;
using UiPath.ClipboardAI.Properties;

namespace UiPath.ClipboardAI.Services
{
    internal class SemanticDescriptorProvider : UIADescriptorProvider
    {
        /// <summary>
        /// Width and height are each checked against this; e.g. 100x60 is refused because 60 &lt;
        /// 70, while exactly 70x70 is accepted.
        /// </summary>
        private const int MinimumRegionSize = 70;
        /// <summary>
        /// Timeout passed to the warning about a region that is too small.
        /// </summary>
        private const int InvalidRegionTimeout = 2000;

        private readonly IDriverService _driverService;
        private readonly IApplicationFilterService _applicationFilterService;
        private readonly IConfigService _configService;
        private readonly ITaggedLogger _logger;
        private ISelectionInteraction _selectionInteraction;
        private ISelectionActions _selectionActions;

        public SemanticDescriptorProvider() : base()
        {
            _driverService = ServiceResolver.Get<IDriverService>();
            _applicationFilterService = ServiceResolver.Get<IApplicationFilterService>();
            _configService = ServiceResolver.Get<IConfigService>();
            ServiceResolver.Get<ITaggedLoggerFactory>().TryCreate("Semantic", out _logger);
        }

        public bool IsIndicatingSource { get; set; }

        public override async Task<IElementInfo> GetElementAtPositionAsync(ElementType elementType, Point point,
            ISelectionContext context, IProgressCallback callback, CancellationToken token)
        {
            IElementInfo selectionElement = await base.GetElementAtPositionAsync(elementType, point, context,
                callback, token);

            IBaseElementInfo baseSelectionElement = selectionElement;
            IDescriptorElement element = baseSelectionElement?.Element;
            // A pick that is not a driver element, or one made after cancellation, is passed
            // through unchanged, without the filters below.
            if (!(element is DriverDescriptorElement asDescriptorElement) || token.IsCancellationRequested)
            {
                return selectionElement;
            }

            IUiNodeX node = asDescriptorElement.NodeX;

            string processName = _driverService.GetAttribute<string>(node, UiNodeAttribute.Application);

            if (_applicationFilterService.IsCurrentProcess(processName))
            {
                // Occurs when selection detects a UI element of the currently-running robot
                return null;
            }

            if (_applicationFilterService.IsSelectionIgnoredApplication(node, processName))
            {
                // Occurs when selection detects a UI element for an app that is in the ignore apps list
                if (!_selectionInteraction.IsUIHidden)
                {
                    // Hiding is started without being awaited; the IsUIHidden check keeps it from
                    // being repeated while the pointer stays over the app.
                    _selectionInteraction.HideSelectionUI().DoNotAwait();
                    SelectionProvider.EnableListenMode = true;
                }

                return null;
            }

            // Reached only for an allowed app: a UI hidden earlier is restored and listen mode
            // switched off before the pick is returned.
            if (_selectionInteraction.IsUIHidden)
            {
                SelectionProvider.EnableListenMode = false;
                await _selectionInteraction.RestoreSelectionUI();
            }

            // The live result changes the pick only when it reports a code other than Success; a
            // null result or Success leaves the element as the base provider built it.
            var livePointResponse = await GetElementAtPositionByNodeAsync(selectionElement, processName, point, callback, token);
            if (livePointResponse is not null && livePointResponse.ResultCode != SelectionResultCode.Success &&
                selectionElement is ElementInfo elementInfo)
            {
                elementInfo.Rendering = livePointResponse.ResultCode.GetElementRendering();
                asDescriptorElement.SelectionResult = livePointResponse.ResultCode;
            }

            return selectionElement;
        }

        private async Task<INodeAtPositionResponse> GetElementAtPositionByNodeAsync(IElementInfo element, string processName,
            Point point, IProgressCallback callback, CancellationToken token)
        {
            // A second live lookup runs only when the pick already has a non-default rendering,
            // the selection type is ActiveWindow, and the process name is exactly chrome.exe,
            // msedge.exe or firefox.exe (case-sensitive); otherwise null is returned.
            if (element?.Rendering is not null && element.Rendering.Type != ElementRenderingType.Default &&
                SelectionType == UiPath.Core.SelectionType.ActiveWindow &&
                (processName == "chrome.exe" || processName == "msedge.exe" || processName == "firefox.exe"))
            {
                var selectionParams = callback?.GetCommandParameters();
                
                NodeAtPositionRequest request = new()
                {
                    Point = point,
                    SelectionType = UIAutomationNext.Enums.SelectionType.Element,
                    Strategy = SelectorStrategy.Default,
                    ElementPurpose = UIAutomationNext.Enums.SelectionElementPurpose.Ui,
                    IgnoredWindowsHandles = selectionParams?.IgnoredWindowsHandles ?? Array.Empty<int>()
                };

                return await SelectionProvider.GetNodeAtPositionAsync(request, token);
            }

            return null;
        }

        public override IHelperControlViewModel GetHelperControl(ISelectionInteraction selectionInteraction,
            ISelectionActions selectionActions)
        {
            // Stored for the filters and the mouse-move handler; each call adds the handler again.
            _selectionInteraction = selectionInteraction;
            _selectionActions = selectionActions;
            SelectionProvider.MouseMove += SelectionProviderMouseMove;

            return base.GetHelperControl(selectionInteraction, selectionActions);
        }

        public override async Task<ISelectionChanges> RegionSelectedAsync(IRegionInfo regionInfo,
            ISelectionContext context, IProgressCallback callback, CancellationToken token)
        {
            if (regionInfo.Region.Width < MinimumRegionSize || regionInfo.Region.Height < MinimumRegionSize)
            {
                var info = NotificationInfo.CreateNotification(
                    string.Format(UiPath_ClipboardAI.InvalidImageSize, $"{MinimumRegionSize}x{MinimumRegionSize}"), InvalidRegionTimeout,
                    NotificationType.Warning);
                await callback.ShowNotificationAsync(info, token);
                // Null means no selection change once the warning has been shown.
                return null;
            }

            return await base.RegionSelectedAsync(regionInfo, context, callback, token);
        }

        private async void SelectionProviderMouseMove(object sender, MouseMoveEventArgs e)
        {
            // Acts only while the selection UI is hidden and not interactive, which is the state
            // left by an ignored app; re-running the pick lets GetElementAtPositionAsync restore
            // the UI when the pointer reaches an allowed app.
            if (_selectionInteraction == null || _selectionInteraction.IsInteractive || !_selectionInteraction.IsUIHidden)
            {
                return;
            }

            await GetElementAtPositionAsync(ElementType.NonInteractive, e.MousePosition,
                _selectionActions.GetSelectionContext(), _selectionInteraction.GetCurrentProgressCallback(), CancellationToken.None);
        }

        public override Task<ISelectionChanges> GetLiveElements(SelectionRefreshReason reason, ISelectionContext context,
            IProgressCallback callback,
            CancellationToken token)
        {
            return Task.Run(async () =>
            {
                // Only the PeriodicSmartRun refresh is handled; every other reason returns null.
                if (reason != SelectionRefreshReason.PeriodicSmartRun)
                {
                    return null;
                }

                // In debug mode the toast shows active plus idle elements, e.g. 3 + 2 gives 5.
                callback?.ShowToast(_configService.IsDebugModeEnabled
                    ? string.Format(UiPath_ClipboardAI.UpdatingPositionForXElements, context.Elements.Count + context.IdleElements.Count)
                    : UiPath_ClipboardAI.UpdatingPosition);

                var newSel = await TryFindWithLiveNodesAsync(context, false);
                var idleSel = await TryFindWithLiveNodesAsync(context, true);

                // If either group fails, the whole refresh returns null, even when the other group
                // found changes.
                if (newSel is not null && idleSel is not null)
                {
                    newSel.Merge(idleSel);
                    return newSel;
                }

                return null;
            }, token);
        }

        public override Task<SelectionElementsPositionData> GetPositionsAsync(ISelectionContext context, CancellationToken token)
        {
            return Task.Run(async () =>
            {
                // Both calls may stop at the first moved element, and they give Rectangle.Empty
                // for elements the driver did not locate.
                var newPositions = await TryGetLivePositionsAsync(context, false, true, true);
                var idlePositions = await TryGetLivePositionsAsync(context, true, true, true);

                if (newPositions is null || idlePositions is null)
                {
                    // One failing group makes the whole result NonUpdateable.
                    return SelectionElementsPositionData.NonUpdateable;
                }

                return SelectionElementsPositionData.Updateable(newPositions.Concat(idlePositions).ToArray());
            }, token);
        }

        private async Task<ISelectionChanges> TryFindWithLiveNodesAsync(ISelectionContext context, bool useIdleElements)
        {
            // Gathers every position without early exit and keeps elements that have no live
            // region as Rectangle.Empty.
            var positions = await TryGetLivePositionsAsync(context, useIdleElements, false, true);
            if (positions is null)
            {
                return null;
            }

            SelectionChanges selChanges = new SelectionChanges();
            // Each element whose reported region differs from its stored one gets the new region
            // and is recorded as updated; an empty SelectionChanges, not null, means nothing
            // moved.
            positions.ForEach(p =>
            {
                if (UpdateRegion((DriverDescriptorElement)p.Element.Element,
                        p.Region))
                {
                    selChanges.Update(p.Element);
                }
            });

            return selChanges;
        }

        private async Task<IEnumerable<ElementRegionInfo>> TryGetLivePositionsAsync(ISelectionContext context, bool useIdleElements,
            bool canExitOnFirstChange, bool useEmptyIfNoRegion)
        {
            var perfLogger = _logger.GetPerformanceLogger(nameof(TryGetLivePositionsAsync));

            // All elements are checked first: one with a non-Valid status or no UI node makes the
            // call return null before the driver is queried.
            var elements = useIdleElements ? context.IdleElements : context.Elements;
            var stepname = $"Get positions for {elements.Count} idleElements[{useIdleElements}]";
            perfLogger.StepStart(stepname);

            foreach (var element in elements)
            {
                if (element.Status != ElementStatus.Valid)
                {
                    perfLogger.StepEnd(stepname + " -> EXIT Element not valid");
                    return null;
                }

                if (element.Element is not IDriverDescriptorElement asDescriptor || asDescriptor.NodeX == null)
                {
                    perfLogger.StepEnd(stepname + " -> EXIT Element does not have a UiNode");
                    return null;
                }
            }

            var res = new List<ElementRegionInfo>(elements.Count);
            // One bulk driver call fetches the bounds of all nodes, which are then looked up by
            // node.
            var bulkRes = await _driverService.GetBulkPositionAsync(elements.Select(e => e.Element).OfType<IDriverDescriptorElement>().Select(d => d.NodeX), false);

            foreach (var element in elements)
            {
                var asDescriptor = (IDriverDescriptorElement)element.Element;
                // A node missing from the bulk result ends the call with null, unless
                // useEmptyIfNoRegion is set; in that case its bound becomes Rectangle.Empty.
                if (!bulkRes.TryGetValue(asDescriptor.NodeX, out Rectangle bound))
                {
                    perfLogger.StepEnd(stepname + " -> could not retrieve live region");
                    if (!useEmptyIfNoRegion)
                    {
                        perfLogger.StepEnd(stepname);
                        return null;
                    }

                    bound = Rectangle.Empty;
                }

                res.Add(new ElementRegionInfo(element, bound));

                // With canExitOnFirstChange, the loop stops after adding the first element whose
                // live bound differs from its stored region; e.g. with three elements where the
                // second moved, two entries are returned.
                if (canExitOnFirstChange && asDescriptor.Region != (RectangleF)bound)
                {
                    break;
                }
            }

            perfLogger.StepEnd(stepname);
            return res;
        }

        private static bool UpdateRegion(DriverDescriptorElement element, Rectangle? position)
        {
            // True only when a position is given and differs from the current region after
            // conversion to RectangleF.
            if (position.HasValue && !element.Region.Equals(position.Value.ToRectangleF()))
            {
                element.Region = position.Value;
                return true;
            }

            return false;
        }
    }
}
