/*
 * Turns file paths, nodes, base64 content, text or an on-screen pick into IndicateElementData by
 * handing each input to the indicate-element data service. A screen pick runs an interactive
 * selection session tracked in _currentSelection, so only one session can run at a time. During
 * the session, the callback window's mouse and key events and its cancel request are wired to
 * handlers that steer the session. The picked UIA element is then turned into a node and passed on
 * like any other node. Every exit path unwires these handlers and clears _currentSelection.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Core;
using UiPath.Core.Activities.Design.Services.Selection;
using UiPath.Core.Activities.Extensions;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Activities.Design.Contracts;
using UiPath.Shared.Recorder.Design.Contracts;
using UiPath.Shared.Recorder.Main;
using UiPath.Shared.Recorder.Main.Contracts;
using UiPath.UIAutomationNext.API.Enums;
using UiPath.UIAutomationNext.Activities.Design.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Extensions;
using SelectionMode = UiPath.Shared.Recorder.Main.Contracts.SelectionMode;
using SelectionOptions = UiPath.Shared.Recorder.Main.SelectionOptions;


namespace UiPath.ClipboardAI.Services
{
    internal class IndicateElementService : IIndicateElementService
    {
        private readonly IUISelectionService _uiSelectionService;
        private readonly ISelectionBuilder _selectionBuilder;
        private readonly IDispatcherService _dispatcherService;
        private readonly ITelemetryService _telemetryService;
        private readonly IIndicateElementDataService _indicateElementDataService;
        private readonly IWin32Service _win32Service;
        /// <summary>
        /// Non-null only while a screen selection is running. The event handlers act on it, and the
        /// finally block resets it.
        /// </summary>
        private ISelection _currentSelection;
        public IndicateElementService(IUISelectionService uiSelectionService, IDispatcherService dispatcherService,
            ISelectionBuilder selectionBuilder, ITelemetryService telemetryService, IIndicateElementDataService indicateElementDataService, IWin32Service win32Service)
        {
            _uiSelectionService = uiSelectionService;
            _dispatcherService = dispatcherService;
            _selectionBuilder = selectionBuilder;
            _telemetryService = telemetryService;
            _indicateElementDataService = indicateElementDataService;
            _win32Service = win32Service;
        }
        public Task<IndicateElementData> SelectFromFilePathAsync(string filePath, CancellationToken token)
        {
            return _indicateElementDataService.SelectFromFilePathAsync(filePath, token);
        }
        public Task<IndicateElementData> SelectFromNodeAsync(IUiNodeX node, IUiNodeX appNode, SingleInputType singleInputType, Operation operation, CancellationToken token)
        {
            // The fourth argument is the slot SelectFromScreenAsync fills with isRegionSelect;
            // nodes given directly are always treated as non-region.
            return _indicateElementDataService.SelectFromNodeAsync(node, appNode, singleInputType, false, operation, token);
        }
        public Task<IndicateElementData> SelectFromBase64Async(string base64, FileType fileType, CancellationToken token)
        {
            return _indicateElementDataService.SelectFromBase64Async(base64, fileType, token);
        }
        /// <summary>
        /// Returns the data directly rather than as a task, despite the method name.
        /// </summary>
        public IndicateElementData SelectFromTextAsync(string text, CancellationToken token)
        {
            return _indicateElementDataService.SelectFromTextAsync(text, token);
        }
        public async Task<IndicateElementData> SelectFromScreenAsync(ISelectionCallback callback, Operation operation, bool isRegionSelect, CancellationToken token)
        {
            // A second call while a session is active returns null at once instead of waiting for
            // the first one.
            if (_currentSelection is not null)
                return null;

            var node = await SelectFromScreenInternalAsync(callback, operation, isRegionSelect);
            if (node is null)
                return null;

            // Screen picks carry no app node and the default single input type; the region flag
            // travels on to the data service.
            return await _indicateElementDataService.SelectFromNodeAsync(node, null, default, isRegionSelect, operation, token);
        }
        private async Task<IUiNodeX> SelectFromScreenInternalAsync(ISelectionCallback callback, Operation operation, bool isRegionSelect)
        {
            try
            {
                // The provider is disposed when the method returns, after the selection has
                // finished. IsIndicatingSource is true only for Operation.Source.
                using var elementProvider = new SemanticDescriptorProvider
                {
                    SelectionType = SelectionType.UIA,
                    ElementPurpose = ElementPurpose.NONE,
                    IsValidationEnabled = true,
                    SelectionProvider = { EnableParentSelectionByKeys = true },
                    IsIndicatingSource = operation == Operation.Source
                };
                // Region mode selects a screen area, element mode selects a UI element.
                // AllowEmptySelection false means the session cannot complete with nothing picked.
                var selectionOptions = new SelectionOptions
                {
                    SelectionMode = isRegionSelect ? SelectionMode.RegionSelection : SelectionMode.ElementSelection,
                    AllowEmptySelection = false,
                    AutoClose = true,
                    EnableHelper = false,
                    IsSelectionSnapshotRequired = false,
                    EnableAddAnchor = false,
                    EnableChangeAnchor = false,
                    EnableHighlightOptions = false,
                    ElementTypes = SelectionElementTypes.UIElements,
                    RenderOptions = { EnableOverlay = false, EnableRegionSelectionOverlay = true }
                };
                // Assigned before the session starts so that the handlers subscribed below can
                // reach it.
                _currentSelection = _selectionBuilder.CreateSelection(elementProvider.SelectionProvider, elementProvider);
                _currentSelection.RegisterWindow(callback.Window);
                // Handlers are wired only once the session has actually started. Each non-zero
                // top-most component handle is set top-most, then the callback window itself, and
                // finally the callback is told the selection began.
                _currentSelection.Started += (_, _) =>
                {
                    foreach (var handle in callback.Window.GetTopMostComponentsHandles())
                    {
                        if(handle != IntPtr.Zero)
                            _win32Service.SetTopMost(handle, true);
                    }
                    _win32Service.SetTopMost(callback.Window.WindowHandle, true);
                    callback.CancelRequested += CloseSelection;
                    callback.Window.MouseEnter += OnWindowMouseEnter;
                    callback.Window.MouseLeave += OnWindowMouseLeave;
                    callback.Window.PreviewKeyUp += OnWindowPreviewKeyUp;
                    callback.NotifySelectionStarted();
                };

                var selectionInteraction = _currentSelection.GetSelectionInteraction();
                // In region mode, any mode switch during the session is reverted straight back to
                // RegionSelection, so the user cannot drift into element selection.
                if (isRegionSelect)
                {
                    selectionInteraction.SelectionModeChanged += (_, _) =>
                        selectionInteraction.SelectionMode = SelectionMode.RegionSelection;
                }

                // A null result (for example, nothing chosen) falls through to a null node via the
                // null-conditional chain.
                var selectionData = await _uiSelectionService.StartSelectionAsync(_currentSelection, selectionOptions);
                // Only the first UIA descriptor element is used; any other elements in the
                // selection are ignored.
                var element = selectionData?.Elements.Select(e => e.Element).OfType<UIADescriptorElement>().FirstOrDefault();
                return element?.UiElement?.ToNodeX();
            }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                _telemetryService.SendException(e);
            }
            finally
            {
                // Removal runs even if the Started handler never subscribed, which is harmless for
                // .NET events.
                callback.CancelRequested -= CloseSelection;
                callback.Window.MouseEnter -= OnWindowMouseEnter;
                callback.Window.MouseLeave -= OnWindowMouseLeave;
                callback.Window.PreviewKeyUp -= OnWindowPreviewKeyUp;
                // Clearing this lets the next SelectFromScreenAsync call start a new session.
                _currentSelection = null;
            }
            return null;
        }
        private void OnWindowPreviewKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Keys act only while the selection is interactive. F2 pauses the session with a
                // 5-second timer without awaiting it, and marking the key handled stops the window
                // from processing it further.
                if (e.Key == Key.F2 && _currentSelection?.GetSelectionInteraction()?.IsInteractive is true)
                {
                    _currentSelection?.GetSelectionActions()?.Pause(PauseOptions.WithTimer(TimeSpan.FromSeconds(5)))
                        .DoNotAwait();
                    e.Handled = true;
                }
                else if (e.Key == Key.Escape && _currentSelection?.GetSelectionInteraction()?.IsInteractive is true)
                {
                    // Escape cancels the session without awaiting the cancel.
                    _currentSelection?.GetSelectionActions()?.Cancel().DoNotAwait();
                    e.Handled = true;
                }
            }
            catch (Exception exc)
            {
                _telemetryService.SendException(exc);
            }
        }
        private void OnWindowMouseEnter(object sender, MouseEventArgs e)
        {
            // While the pointer is over the callback window, hover highlighting of elements
            // underneath is suspended; leaving the window resumes it.
            _currentSelection?.GetSelectionInteraction()?.SuspendHoverHighlight();
        }
        private void OnWindowMouseLeave(object sender, MouseEventArgs e)
        {
            _currentSelection?.GetSelectionInteraction()?.ResumeHoverHighlight();
        }
        private void CloseSelection(object sender, EventArgs e)
        {
            // The close runs through the dispatcher, and _currentSelection is read only when that
            // work executes. If the session has already ended by then, the work does nothing, and
            // errors from Close go to telemetry.
            _dispatcherService.InvokeAsync(async () =>
            {
                var selectionActions = _currentSelection?.GetSelectionActions();
                if (selectionActions is null) return;
                try
                {
                    await selectionActions.Close();
                }
                catch (Exception exc)
                {
                    _telemetryService.SendException(exc);
                }
            });
        }
    }
}
