using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Contracts.Models;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Models;

namespace UiPath.Semantic.Activities.Contracts.Services
{
    internal class ExtractorService : IExtractorService
    {
        private readonly IDOMExtractorService _domExtractorService;
        private readonly IDriverAsyncService _driverAsyncService;
        private readonly IUiSystemService _uiSystemService;
        private readonly IScreenshotService _screenshotService;
        private readonly IHttpClientBuilder _httpClientBuilder;

        public ExtractorService(IDOMExtractorService domExtractorService, IDriverAsyncService driverAsyncService, IScreenshotService screenshotService, IUiSystemService uiSystemService, IHttpClientBuilder httpClientBuilder)
        {
            _domExtractorService = domExtractorService;
            _driverAsyncService = driverAsyncService;
            _uiSystemService = uiSystemService;
            _screenshotService = screenshotService;
            _httpClientBuilder = httpClientBuilder;
        }

        public async Task<DOM> ExtractDOMAsync(IUiNodeX node, ExtractOptions options, CancellationToken token)
        {
            // A null options object also fails here, since options?.Consumer is then null, so the
            // code below can use options without further checks.
            if (string.IsNullOrWhiteSpace(options?.Consumer))
            {
                throw new System.ArgumentException("ExtractOptions.Consumer is mandatory; please set it accordingly (eg. Jarvis, Wingman)");
            }

            _httpClientBuilder.SetConsumer(options.Consumer);

            // Browser type is read outside the try block, so a failure here is not traced by the
            // catch below.
            var browserType = await _driverAsyncService.GetBrowserTypeAsync(node);

            try
            {
                // The system setting is only changed when EnableWebView2 is explicitly set; null
                // leaves it as it is.
                if (options.EnableWebView2 is {} enableWebView2)
                {
                    _uiSystemService.UpdateSystemSetting(enableWebView2);
                }

                // With EnableCV off no screenshot is taken and the request carries no image and an
                // empty area; the screenshot is disposed when the try block ends.
                using var screenShot = options.EnableCV
                    ? await _screenshotService.TakeScreenshotAsync(node, browserType != NBrowserType.None, hideTopMostAppWindows: false)
                    : null;
                
                var req = new ExtractDOMRequest
                {
                    IndicateData = new IndicateElementData
                    {
                        Node = node,
                        BrowserType = browserType,

                        ImageBase64 = screenShot?.Image?.ToBase64(),
                        ImageArea = screenShot?.ScreenshotArea ?? Rectangle.Empty
                    },
                    ExtractCVTables = false,
                    ExtractFrameworkTables = false
                };

                // EnableAutoAnchors drives both auto and geometric anchors, EnableCVAnchors maps
                // to DOM relation anchors, and table extraction is switched off in the request
                // above.
                var schema = await _domExtractorService.GetSchemaAsync(req, new DOMSettings
                {
                    EnableAutoAnchors = options.EnableAutoAnchors,
                    EnableGeometricAnchors = options.EnableAutoAnchors,
                    WebAttributes = options.WebAttributes,
                    EnableFullExtraction = true,
                    EnableCVElementDetection = options.EnableCV,
                    EnableDOMRelationsAnchors = options.EnableCVAnchors,
                    EnableGroups = options.EnableGroups,
                    HighlightElements = true
                }, token);

                // Url is only queried for browser nodes and stays null otherwise; the title is
                // read for every node.
                var url = browserType == NBrowserType.None ? null : await _driverAsyncService.GetAttributeAsync<string>(node, UiNodeAttribute.Url);
                
                var title = await _driverAsyncService.GetAttributeAsync<string>(node, UiNodeAttribute.Title);
                
                // Only raw elements of type DOMRawUiNodeElement become DOMElements; other raw
                // kinds stay reachable only through RawDOM.
                var dom = new DOM
                {
                    RawDOM = schema,
                    Url = url,
                    Title = title,
                    Elements = schema.RawElements
                        .OfType<DOMRawUiNodeElement>()
                        .Select(e => ToDOMElement(e))
                        .ToArray()
                };
                return dom;
            }
            catch (System.Exception ex)
            {
                // The error is traced and rethrown with throw;, which keeps the original stack
                // trace for the caller.
                ex.Trace(TraceEventType.Error);
                throw;
            }
        }

        /// <summary>
        /// isAnchor stops recursion after one level: an element A anchored to B, itself anchored to
        /// C, yields A.Anchor as B with a null Anchor, which also keeps anchors pointing back at
        /// each other from recursing endlessly.
        /// </summary>
        internal static DOMElement ToDOMElement(DOMRawUiNodeElement e, bool isAnchor = false)
        {
            var d = new DOMElement
            {
                Node = e.Node,
                Id = e.Id,
                ParentId = e.ParentId,
                DOMId = e.DOMElement.ElementExtractionId,
                Text = e.Text,
                Value = e.Value,
                ElementType = e.ElementType,
                ElementTypeSource = e.ElementTypeSource,
                Area = e.Area,
                Attributes = e.Attributes,
                Anchor = isAnchor ? null : e.Anchor is DOMRawUiNodeElement an ? ToDOMElement(an, true) : null,
                TextAnchor = e.TextAnchor,
                IsTextNode = e.DOMElement.IsTextNode
            };
            return d;
        }
    }
}
