/*
 * Shows an idle highlight over detected UI elements through the recorder's selection UI, and keeps
 * it up until the user clicks, presses a key or the caller cancels. HighlightElementsAsync builds
 * selection options and a root application descriptor. It turns the request's elements into idle
 * element infos filtered by the highlight settings, then awaits the selection. While the selection
 * runs, _currentSelection holds it so CloseSelection can reach its actions. The close handlers are
 * attached when the selection starts and detached in finally, and only one highlight may run at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Contracts;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Activities.Design.Contracts;
using UiPath.Shared.Recorder;
using UiPath.Shared.Recorder.Contracts;
using UiPath.Shared.Recorder.Design.Contracts;
using UiPath.Shared.Recorder.Design.Extensions;
using UiPath.Shared.Recorder.Design.Windows;
using UiPath.Shared.Recorder.Design.Windows.Contracts;
using UiPath.Shared.Recorder.Enums;
using UiPath.Shared.Recorder.Extensions;
using UiPath.Shared.Recorder.Main;
using UiPath.Shared.Recorder.Main.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Services.Contracts;
using UiPath.UIAutomationNext.API.Contracts;
using UiPath.UIAutomationNext.API.Models;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.HelperMethods;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Recorder.Contracts;
using UiPath.UIAutomationNext.Recorder.Models;
using RecorderElementType = UiPath.Shared.Recorder.Enums.ElementType;
using UIElementType = UiPath.UIAutomationNext.Enums.UIElementType;

namespace UiPath.ClipboardAI.Services
{
    internal class DetectionHighlightService : IDetectionHighlightService
    {
        private readonly ISelectionBuilder _selectionBuilder;
        private readonly IDispatcherService _dispatcherService;
        private readonly IUISelectionService _uiSelectionService;
        private readonly IWin32Service _win32Service;
        private readonly ITelemetryService _telemetryService;
        private readonly IConfigService _configService;
        /// <summary>
        /// Set while a close is being awaited, so repeated clicks or keys do not start a second
        /// close.
        /// </summary>
        private bool _isClosing;
        /// <summary>
        /// Set while HighlightElementsAsync awaits a selection; it serves as the one-at-a-time
        /// guard and lets CloseSelection reach the selection.
        /// </summary>
        private ISelection _currentSelection;

        public DetectionHighlightService(ISelectionBuilder selectionBuilder, IDispatcherService dispatcherService, IConfigService configService, IUISelectionService uiSelectionService, IWin32Service win32Service, ITelemetryService telemetryService)
        {
            _selectionBuilder = selectionBuilder;
            _dispatcherService = dispatcherService;
            _uiSelectionService = uiSelectionService;
            _win32Service = win32Service;
            _configService = configService;
            _telemetryService = telemetryService;
        }

        public async Task HighlightElementsAsync(HighlightElementsRequest request)
        {
            // A second call is rejected, not queued.
            if (_currentSelection != null)
            {
                throw new InvalidOperationException("Selection already in progress");
            }

            using var selectionProvider = new SemanticDescriptorProvider
            {
                SelectionType = Core.SelectionType.Target,
                ElementPurpose = Core.ElementPurpose.Target
            };
            // Helper, anchors, highlight options, element type picking and overlay are all off, so
            // the selection shows the given elements without its editing tools; topmost is
            // disabled in debug mode.
            var selectionOptions = new SelectionOptions
            {
                SelectionMode = SelectionMode.Pro,
                AllowEmptySelection = false,
                AutoClose = true,
                EnableHelper = false,
                IsSelectionSnapshotRequired = false,
                EnableAddAnchor = false,
                EnableChangeAnchor = false,
                EnableHighlightOptions = false,
                ElementTypes = SelectionElementTypes.None,
                RenderOptions =
                {
                    EnableOverlay = false
                },
                IsTopMostEnabled = !_uiSelectionService.IsDebugModeEnabled()
            };

            // Root descriptor that is passed as the app for every highlighted element.
            var rootApp = new ApplicationDescriptorElement(new TargetAppModel()) { NodeX = request.RootNode, CombinedArea = new CombinedArea(request.AppArea) };

            // True when any element is not a UI-node element or has a null Node, so it is known
            // only by its area; mouse wheel handling is then switched off.
            if (request.Elements.Any(e => e is not IRawUiNodeElement { Node: not null }))
            {
                selectionOptions.MouseWheelMode = SelectionMouseWheelMode.None;
            }

            selectionOptions.Elements = GetIdleElements(request.Settings, rootApp, request.Elements).ToArray();

            var selectionProviderLocal = selectionProvider.SelectionProvider;
            var selection = _selectionBuilder.CreateSelection(selectionProviderLocal, selectionProvider);
            // Stored before the await so CloseSelection can find its actions.
            _currentSelection = selection;

            selection.RegisterWindow(request.Window, WindowBehaviours.MouseEventsListener);
            // The close triggers are attached when the selection starts, not before SelectAsync,
            // and the callback is notified at the same point.
            selection.Started += (_, _) =>
            {
                selectionProviderLocal.MouseDown += CloseSelection;
                request.Callback.CancelRequested += CloseSelection;
                request.Window.PreviewKeyDown += OnPreviewKeyDown;

                request.Callback.NotifySelectionStarted();
            };

            try
            {
                // Completes when the selection ends; cancellation is expected on close and is
                // swallowed.
                await selection.SelectAsync(selectionOptions);
            }
            catch (OperationCanceledException)
            {
                // ignore
            }
            catch (Exception exception)
            {
                _telemetryService.SendException(exception);
            }
            finally
            {
                // Handlers are detached so later events cannot try to close this finished
                // selection.
                request.Callback.CancelRequested -= CloseSelection;
                request.Window.PreviewKeyDown -= OnPreviewKeyDown;

                selectionProviderLocal.MouseDown -= CloseSelection;

                _currentSelection = null;

                if (request.Window.TryGetHandle(out var handle))
                {
                    // The window is made topmost again after the selection ends, whatever
                    // IsTopMostEnabled was.
                    _win32Service.SetTopMost(handle, true);
                }
            }
        }

        private void CloseSelection(object sender, EventArgs e)
        {
            // Marshalled to the dispatcher, so the close runs on its thread whichever event raised
            // it.
            _dispatcherService.InvokeAsync(async () =>
            {
                var actions = _currentSelection?.GetSelectionActions();
                // Skips when a close is already running or no selection is active, so duplicate
                // triggers do nothing.
                if (_isClosing || actions == null)
                {
                    return;
                }

                try
                {
                    _isClosing = true;
                    await actions.Close();
                }
                catch (Exception exception)
                {
                    _telemetryService.SendException(exception);
                }
                finally
                {
                    _isClosing = false;
                }
            });
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // In debug mode, key presses pass through to the window and do not close the
            // highlight.
            if (_configService.IsDebugModeEnabled)
            {
                return;
            }

            // Marked handled so the key press stops routing to further handlers.
            e.Handled = true;
            CloseSelection(sender, e);
        }

        private static IEnumerable<IdleElementInfo> GetIdleElements(HighlightSettings settings, IDescriptorElement app, IRawElement[] elements)
        {
            // Anchors already emitted with their owner, so they are not emitted again under their
            // own id.
            var processed = new HashSet<IRawElement>();

            // Ids start at 1 and advance once per element visited, including elements the settings
            // filter out; an anchor shares its owner's id.
            var selectionId = 1;
            
            // Consider containers, texts and targets
            foreach (var el in elements.OrderBy(e => e.ElementType == UIElementType.TextBox ? 2 : e.ElementType == UIElementType.Text ? 1 : 0))
            {
                if (processed.Contains(el))
                {
                    continue;
                }

                var info = GetIdleElementInfo(settings, app, el, selectionId);
                if (info != null)
                {
                    yield return info;

                    // Consider anchors
                    if (el is IRawElementWithAnchor { Anchor: { } elAnchor } && elements.Contains(elAnchor))
                    {
                        info = GetIdleElementInfo(settings, app, elAnchor, selectionId);
                        if (info != null)
                        {
                            yield return info;

                            processed.Add(elAnchor);
                        }
                    }
                }

                // Also reached for filtered-out elements, so the ids can have gaps.
                selectionId++;
            }
        }

        private static IdleElementInfo GetIdleElementInfo(HighlightSettings settings, IDescriptorElement app, IRawElement info, int selectionId)
        {
            // Containers governs TextBox, Texts governs Text, and Targets governs every other
            // element type.
            if (!settings.Containers && info.ElementType == UIElementType.TextBox)
            {
                return null;
            }

            if (!settings.Texts && info.ElementType == UIElementType.Text)
            {
                return null;
            }

            if (!settings.Targets && info.ElementType is not (UIElementType.Text or UIElementType.TextBox))
            {
                return null;
            }

            string description = null;
            // Only non-text targets get a caption, which is the element type name, and only when
            // ElementType is on.
            if (settings.ElementType && info.ElementType is not (UIElementType.Text or UIElementType.TextBox))
            {
                description = info.ElementType.ToString();
            }

            var area = info.Area;
            var node = info as IRawUiNodeElement;

            // An element without a node is placed by its area alone, shifted by the app region's
            // top-left corner; e.g. an area at (10, 20) in a region at (100, 200) becomes (110,
            // 220).
            if (node?.Node == null)
            {
                area.Offset(app.Region.Location.ToPoint());
            }

            var descriptor = new DriverDescriptorElement(node?.Node, area);
            // TextBox counts as NonText here; only Text maps to the recorder's Text type.
            var recorderElementType = info.ElementType is UIElementType.Text ? RecorderElementType.Text : RecorderElementType.NonText;
            var rendering = ElementRendering.Create(ElementRenderingType.Idle, description);
            if (info.ElementType is UIElementType.TextBox)
            {
                // TextBox gets the container rendering, which carries no description.
                rendering = ElementRendering.Create(ElementRenderingType.IdleWithContainer);
            }

            return new IdleElementInfo(new ElementInfo(app, descriptor, recorderElementType, ElementStatus.Custom, rendering), selectionId);
        }
    }
}
