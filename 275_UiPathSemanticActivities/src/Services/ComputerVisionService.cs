/*
 * Sends computer-vision analysis and OCR requests for captured screen images through a CV client.
 * Each request is built from the current configuration, the default HTTP headers and the semantic
 * proxy address. For element analysis it reads the monitor DPI, may attach a browser debugger and,
 * if its banner is visible, retakes the screenshot. It then decodes the image, sends the request
 * and returns the status-checked response. OCR sends one request per base64 image, all at once.
 * Both paths build requests in CreateCvRequestAsync, which scales the megapixel header and image
 * data by DPI unless DPI resizing is turned off.
 */
namespace UiPath.Semantic.Activities.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Contracts;
    using Extensions;
    using Models;
    using Shared.Text;
    using UiPath.UIAutomationNext.Contracts.ActivityActions;
    using UiPath.UIAutomationNext.Extensions;
    using UiPath.UIAutomationNext.Logger;
    using UiPath.UIAutomationNext.Models.CV;

    internal class ComputerVisionService : IComputerVisionService
    {
        private readonly UiPath.UIAutomationNext.Contracts.ICvClientService _cvClientService;
        private readonly UiPath.UIAutomationNext.Contracts.IImageService _imageService;
        private readonly UiPath.UIAutomationNext.Contracts.IDriverService _driverService;
        private readonly IConfigService _configService;
        private readonly IHttpClientBuilder _httpClientBuilder;
        private readonly IBrowserDebuggerScopeFactory _browserDebuggerScopeFactory;
        private readonly ITaggedLogger _logger;
        private readonly ITelemetryService _telemetryService;
        private readonly IScreenshotService _screenshotService;
        /// <summary>
        /// Read once at construction; the proxy action name is appended directly to it, with no
        /// separator added, to form each request URL.
        /// </summary>
        private readonly string _semanticProxyServer;

        public ComputerVisionService(
            UiPath.UIAutomationNext.Contracts.ICvClientService cvClientService,
            UiPath.UIAutomationNext.Contracts.IImageService imageService,
            UiPath.UIAutomationNext.Contracts.IDriverService driverService,
            IConfigService configService,
            IHttpClientBuilder httpClientBuilder,
            IScreenshotService screenshotService,
            IBrowserDebuggerScopeFactory browserDebuggerScopeFactory,
            ITelemetryService telemetryService,
            ITaggedLoggerFactory factory)
        {
            _cvClientService = cvClientService;
            _imageService = imageService;
            _driverService = driverService;
            _configService = configService;
            _httpClientBuilder = httpClientBuilder;
            _browserDebuggerScopeFactory = browserDebuggerScopeFactory;
            _semanticProxyServer = _httpClientBuilder.SemanticProxyServer;
            _telemetryService = telemetryService;
            _screenshotService = screenshotService;
            // TryCreate may leave the logger null; the Info?.Write call below guards both the
            // logger and the level.
            factory.TryCreate(nameof(ComputerVisionService), out _logger);
        }

        public Task<UiPath.UIAutomationNext.Contracts.ICvAnalysisResponse> GetAnalysisAsync(IndicateElementData indicateElement,
            UiPath.UIAutomationNext.Models.CV.CvAnalysisType analysisType, CancellationToken token)
        {
            // Task.Run moves the DPI query, debugger attach and image decoding off the caller's
            // thread; the token passed here only stops the task from starting if it is already
            // cancelled.
            return Task.Run(async () =>
            {
                try
                {
                    // DPI is read from the element's node before any screenshot refresh and is
                    // passed on to CreateCvRequestAsync.
                    var dpi = _driverService.GetMonitorDpi(indicateElement.Node);
                    using (var debuggerScope = _browserDebuggerScopeFactory.CreateScope())
                    {
                        // Because of short-circuiting, AttachAsync is called only for browser
                        // elements; desktop elements go straight to analysis with their existing
                        // image.
                        if (indicateElement.BrowserType != UiPath.UIAutomationNext.Enums.NBrowserType.None
                            && await debuggerScope.AttachAsync(indicateElement.Node, token))
                        {
                            if (debuggerScope.IsBannerVisible)
                            {
                                // Band is visible, ImageBase64 needs to be updated.
                                await TryUpdateImageAsync(indicateElement, token);
                            }
                        }
                        // The image is decoded only after the possible refresh, so it reflects any
                        // updated ImageBase64.
                        using (var image = _imageService.GetImage(indicateElement.ImageBase64))
                        {
                            token.ThrowIfCancellationRequested();
                            _logger?.Info?.Write($"Run Computer Vision analysis");
                            var cvRequest = await CreateCvRequestAsync(image, analysisType, dpi);
                            var response = await _cvClientService.DetectControlsAsync(cvRequest, token);
                            token.ThrowIfCancellationRequested();
                            // A failed status throws here, so callers get an exception rather than
                            // an error response.
                            response.EnsureSuccessStatusCode();
                            return response;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Every failure, including cancellation, is traced and then rethrown
                    // unchanged.
                    e.Trace();
                    throw;
                }
            }, token);
        }

        /// <summary>
        /// Best effort: replaces the element's image and area with a fresh screenshot. It leaves
        /// them unchanged when no image comes back or cancellation is requested, and it traces and
        /// swallows exceptions.
        /// </summary>
        public async Task TryUpdateImageAsync(IndicateElementData data, CancellationToken token)
        {
            try
            {
                using (var screenshot = await _screenshotService.TakeScreenshotAsync(data.Node, data.BrowserType != UiPath.UIAutomationNext.Enums.NBrowserType.None, true))
                {
                    if (screenshot?.Image == null || token.IsCancellationRequested)
                        return;
                    data.ImageBase64 = screenshot.Image.ToBase64();
                    data.ImageArea = screenshot.ScreenshotArea;
                }
            }
            catch (Exception e)
            {
                e.Trace();
            }
        }

        /// <summary>
        /// Task.WhenAll keeps the input order, so each result lines up with its image; an entry is
        /// null when OCR for that image failed.
        /// </summary>
        public async Task<IEnumerable<IWordInfo[]>> GetOCRAsync(string[] imagesBase64, CancellationToken token) =>
            await Task.WhenAll(imagesBase64.Select(i => GetOCRAsync(i, token)));

        private async Task<IWordInfo[]> GetOCRAsync(string imageBase64, CancellationToken token)
        {
            try
            {
                using (var image = _imageService.GetImage(imageBase64))
                {
                    // A fixed dpi of 1.0 means the OCR image and its megapixel header are not
                    // scaled.
                    var cvRequest = await CreateCvRequestAsync(image, UiPath.UIAutomationNext.Models.CV.CvAnalysisType.OCR, dpi: 1.0);
                    var response = await _cvClientService.DetectControlsAsync(cvRequest, token);
                    // A null response gives an empty word array rather than null.
                    return response?.WordInfos.ToArray() ?? Array.Empty<IWordInfo>();
                }
            }
            catch (Exception e)
            {
                // The error goes to telemetry and null is returned for this image, so one failure
                // does not fail the whole batch.
                _telemetryService.SendException(e);
                return null;
            }
        }

        private async Task<ICvAnalysisRequest> CreateCvRequestAsync(System.Drawing.Image image, UiPath.UIAutomationNext.Models.CV.CvAnalysisType analysisType, double dpi)
        {
            var config = _configService.Get();
            // Forcing dpi to 1.0 turns off scaling for both the megapixel header and ImageData.
            if (!config.Settings.EnableImageDPIResize)
                dpi = 1.0;

            var apiKey = config.Settings.ComputerVisionApiKey;

            // The header uses the image size scaled by 1/dpi, so at dpi 2.0 a 2000x1000 image is
            // scaled to 1000x500.
            var requestHeaders = _httpClientBuilder.GetDefaultRequestHeaders()
                .AddMegapixelsHeader(image.Size.Scale(1.0 / dpi));

            var auth = await _httpClientBuilder.GetAuthorizationHeaderValueAsync();
            // The Authorization header is added only when the builder returns a non-blank value.
            if (!string.IsNullOrWhiteSpace(auth))
                requestHeaders.Add("Authorization", auth);

            // OCR requests go to processOCR; every other analysis type goes to processCV.
            var proxyActionName = analysisType == UiPath.UIAutomationNext.Models.CV.CvAnalysisType.OCR ? "processOCR" : "processCV";
            
            return new CvAnalysisRequest
            {
                AnalysisType = analysisType,
                ImageData = new UiPath.UIAutomationNext.Models.CV.ImageData(image, dpi),
                ServerSettings = new UiPath.UIAutomationNext.Models.CV.ServerSettings($"{_semanticProxyServer}{proxyActionName}", string.IsNullOrWhiteSpace(apiKey) ? null : apiKey),
                RequestHeaders = requestHeaders,
                Consumer = UiPath.UIAutomationNext.Models.CV.CVConsumer.Semantic
            };
        }

    }
}
