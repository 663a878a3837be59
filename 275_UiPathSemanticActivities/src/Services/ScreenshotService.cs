/*
 * Captures a screenshot of a UI node. The capture mode comes from configuration and from the
 * node's context, and the node may be swapped for an application screenshot node first. The public
 * TakeScreenshotAsync picks the mode and calls the private overload, which builds the
 * TakeScreenshotData request and hands it to the activity action service. The overload turns any
 * exception into telemetry, an error log and a null result. That null lets the public method retry
 * once in the default mode, and it throws when there is still no image. When debug detections are
 * on, a successful capture is also saved, and in some cases the node is highlighted.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Contracts.ActivityActions;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Exceptions;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Models.ActivityActions;

namespace UiPath.Semantic.Activities.Services
{
    internal class ScreenshotService : IScreenshotService
    {
        private readonly IDriverService _driverService;
        private readonly IDriverBrowserService _driverBrowserService;
        private readonly IActivityActionService _activityActionService;
        private readonly ITelemetryService _telemetryService;
        private readonly IConfigService _configService;
        private readonly ITaggedLogger _logger;
        private readonly IApplicationScreenshotNodeProvider _applicationScreenshotNodeProvider;
        private readonly IPersistenceService _persistingService;
        private readonly IUiHighlightService _uiHighlightService;
        private readonly IApplicationWindowsService _applicationWindowsService;

        public ScreenshotService(
            IDriverService driverService,
            IDriverBrowserService driverBrowserService,
            IActivityActionService activityActionService,
            ITelemetryService telemetryService,
            IConfigService configService,
            IApplicationScreenshotNodeProvider applicationScreenshotNodeProvider,
            IPersistenceService persistingService,
            IUiHighlightService uiHighlightService,
            IApplicationWindowsService applicationWindowsService,
            ITaggedLoggerFactory factory)
        {
            _driverService = driverService;
            _driverBrowserService = driverBrowserService;
            _activityActionService = activityActionService;
            _telemetryService = telemetryService;
            _configService = configService;
            _applicationScreenshotNodeProvider = applicationScreenshotNodeProvider;
            _persistingService = persistingService;
            _uiHighlightService = uiHighlightService;
            _applicationWindowsService = applicationWindowsService;
            // TryCreate assigns _logger through its out parameter, tagged "Semantic"; no other
            // member assigns it.
            factory.TryCreate("Semantic", out _logger);
        }

        /// <summary>
        /// For example, with EnablePrintWindowScreenshot on, a browser node with no clipping region
        /// and the debugger setting off gets PrintWindowWithWindowUnderlay. If that returns no
        /// image, the capture is tried again with PrintWindow.
        /// </summary>
        public async Task<ITakeScreenshotResult> TakeScreenshotAsync(IUiNodeX node, bool isBrowser, bool hideTopMostAppWindows)
        {
            var perfLogger = _logger.GetPerformanceLogger(nameof(TakeScreenshotAsync));
            perfLogger.StepStart(nameof(TakeScreenshotAsync));

            var generalSettings = _configService.Get().Settings;
            // defaultMode is both the starting mode and the single fallback target.
            var defaultMode = generalSettings.EnablePrintWindowScreenshot ? TakeScreenshotMode.PrintWindow : TakeScreenshotMode.VirtualScreeen;
            var screenshotMode = defaultMode;
            var isAppScreenshotNode = false;

            // The mode or node changes only when the driver reports no clipping region for the
            // node; otherwise the default mode is used as is.
            if (!_driverService.GetClippingRegion(node).HasValue)
            {
                if (isBrowser)
                {
                    var fallbackModeForBrowser = generalSettings.EnablePrintWindowScreenshot ? TakeScreenshotMode.PrintWindowWithWindowUnderlay : TakeScreenshotMode.WindowUnderlay;
                    // CdpByContext needs the debugger setting and debugger support for this node;
                    // failing either, the fallback mode depends on the print-window setting.
                    screenshotMode = generalSettings.EnableDebuggerScreenshot && _driverBrowserService.IsDebuggerSupported(node) ? TakeScreenshotMode.CdpByContext : fallbackModeForBrowser;
                }
                else
                {
                    // For non-browser nodes the provider may return another node. That node then
                    // replaces the original for both capture and highlight, while the mode stays
                    // the default.
                    var screenshotNode = await _applicationScreenshotNodeProvider.TryGetScreenshotNode(node);
                    if (screenshotNode is not null)
                    {
                        isAppScreenshotNode = true;
                        node = screenshotNode;
                    }
                }
            }

            perfLogger.Info?.Write($"TakeScreenshotMode ::: {screenshotMode}");
            var screenshotResult = await TakeScreenshotAsync(node, screenshotMode, hideTopMostAppWindows);

            // Fallback to the default mode
            if (screenshotResult?.Image == null && screenshotMode != defaultMode)
            {
                // A null result and a result with a null Image both count as failure. A failed
                // default mode is never retried, because the retry runs only when the first mode
                // differed.
                perfLogger.Info?.Write($"TakeScreenshot with ::: {screenshotMode} FAILED, fallback to {defaultMode}");
                screenshotMode = defaultMode;
                screenshotResult = await TakeScreenshotAsync(node, screenshotMode, hideTopMostAppWindows);
            }
            
            if (screenshotResult?.Image == null)
            {
                throw new Exception("Failed to capture screenshot.");
            }
            perfLogger.Info?.Write($"TakeScreenshotResult ::: Region={screenshotResult.ScreenshotArea}, Size={screenshotResult.Image.Width}x{screenshotResult.Image.Height}");
            
            // The throw above leaves before this line, so the performance step is ended only after
            // a successful capture.
            perfLogger.StepEnd(nameof(TakeScreenshotAsync));

            if (generalSettings.EnableDebugDetections)
            {
                // Highlighting happens only for a swapped node or WindowUnderlay mode. It is
                // started without awaiting, so the 1.5-second red highlight does not delay the
                // return, while the save is awaited.
                if (isAppScreenshotNode || screenshotMode is TakeScreenshotMode.WindowUnderlay)
                {
                    _uiHighlightService.HighlightAsync(node, Color.Red, TimeSpan.FromSeconds(1.5), CancellationToken.None).DoNotAwait();
                }

                await _persistingService.SaveScreenshotAsync(screenshotResult.Image);
            }

            return screenshotResult;
        }

        private async Task<ITakeScreenshotResult> TakeScreenshotAsync(IUiNodeX node, TakeScreenshotMode screenshotMode, bool hideTopMostAppWindows)
        {
            // The request asks for no delay, no scrolling, overwrite file naming and a 10000 ms
            // timeout. The application is brought into view only for VirtualScreeen and
            // WindowUnderlay.
            var data = new TakeScreenshotData
            {
                NodeX = node,
                DelayBefore = 0,
                Mode = NFileNameMode.Overwrite,
                ScrollElementInView = false,
                ScreenshotMode = screenshotMode,
                BringAppIntoView = screenshotMode is TakeScreenshotMode.VirtualScreeen or TakeScreenshotMode.WindowUnderlay,
                Timeout = 10000
            };

            if (screenshotMode is TakeScreenshotMode.CdpByNode or TakeScreenshotMode.CdpByContext)
            {
                // These modes require full window screenshot
                data.NodeX = _driverService.GetTopParent(node) ?? node;
            }

            // Topmost windows are disabled only when the caller asks and the mode brings the app
            // into view. Otherwise the value is null, which the using declaration accepts, and the
            // container is disposed when the method exits.
            using var disposableContainer = hideTopMostAppWindows && data.BringAppIntoView ? await _applicationWindowsService.DisableTopMostAsync() : null;
            try
            {
                return await _activityActionService.TakeScreenshotAsync(data, CancellationToken.None);
            }
            catch (Exception ex)
            {
                // Failures are not rethrown. They are sent to telemetry and logged with the mode,
                // and null is returned so the caller can fall back.
                _telemetryService.SendException(ex);
                _logger.Error?.Write($"{nameof(TakeScreenshotAsync)} ::: Failed to capture screenshot with ScreenshotMode={data.ScreenshotMode}: {ex}");
            }

            return null;
        }
    }
}
