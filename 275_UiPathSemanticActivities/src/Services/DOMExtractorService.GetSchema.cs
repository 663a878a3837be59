/*
 * Builds a Schema of the form-like elements in an indicated PDF or browser page. A PDF file is
 * tried first through the PDF service. Otherwise, for a browser target, a handler chosen by the
 * detected framework extracts the elements. Anchors, radio and date groups, values and date-time
 * elements are then gathered on a tree built from those elements. Finally the elements are
 * clipped, converted to schema elements and tables, and returned with timing statistics and
 * recovery data, while a local callback collects the per-step timing text reported during
 * extraction.
 */
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Properties;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Models;

namespace UiPath.Semantic.Activities.Services {
    internal partial class DOMExtractorService : IDOMExtractorService {
        /// <summary>
        /// Returns null when there is neither a PDF result with raw elements nor a browser target,
        /// or when extraction yields no elements. Exceptions from framework detection or element
        /// extraction are traced and rethrown.
        /// </summary>
        public async Task<Schema> GetSchemaAsync(ExtractDOMRequest request, DOMSettings settings, CancellationToken token) {
            Schema? result = null;
            // Set to an empty string just before extraction; UpdateDetectionSummary appends each
            // progress summary to it, and the accumulated text is reported as TimeSpentElements.
            string? detectionSummaryPerf = null;

            var treeNode = request.IndicateData.Node;
            if(request.IndicateData.FilePath.IsPdfFile()) {
                var pdfResult = await _pdfService.GetSchemaWithDOMAsync(request.IndicateData.FilePath, treeNode, token);
                // A PDF result without raw elements falls through to the browser path, which still
                // returns null unless a browser type is set.
                if (pdfResult != null && !pdfResult.RawElements.IsNullOrEmpty())
                    return pdfResult;
            }

            if (request.IndicateData.BrowserType == NBrowserType.None)
                return null;


            // With a using declaration the debugger scope is disposed only when the method exits,
            // after all the DOM work below.
            using var browserScope = _browserDebuggerScopeFactory.CreateScope();
            {
                // Because && short-circuits, AttachAsync is not called when CV element detection
                // is disabled in settings; the image is refreshed only when attaching succeeds and
                // the banner is visible.
                if (settings.EnableCVElementDetection && request.IndicateData.BrowserType != NBrowserType.None && await browserScope.AttachAsync(request.IndicateData.Node, token) && browserScope.IsBannerVisible)
                {
                    await _computerVisionService.TryUpdateImageAsync(request.IndicateData, token);
                }
                var dOMExtractorConfig = await _serverConfigurationService.GetAsync<DOMExtractorConfig>(ServerConfigurationKey.DOMExtractorConfig, token);
                detectionSummaryPerf = string.Empty;
                var sw = Stopwatch.StartNew();

                // DOM relations anchors need both the request and the settings to opt in; CV
                // element detection below is combined the same way.
                var enableDomRelationsAnchors = request.EnableDOMRelationsAnchors && settings.EnableDOMRelationsAnchors;
                AnalysisResponse? response;
                IDOMExtractorFramework? handler;
                try {

                    var type = await TryGetFrameworkAsync(treeNode);
                    handler = _domFrameworkService.GetExtractorService(type);

                    // CVTask receives the task returned by GetCVDataAsync without awaiting it, so
                    // that work is handed to the extraction together with the chosen handler.
                    var analysisRequest = new AnalysisRequest {
                        ProgressAction = UpdateDetectionSummary,
                        ExtractorConfig = dOMExtractorConfig,
                        CVTask = GetCVDataAsync(request, settings, handler),
                        FrameworkType = type,
                        FrameworkHandler = handler,
                        EnableAutoAnchors = settings.EnableAutoAnchors,
                        EnableDomRelationsAnchors = enableDomRelationsAnchors,
                        EnableCVElementDetection = request.EnableCVElementDetection && settings.EnableCVElementDetection,
                        EnableTopLayerDetection = request.EnableTopLayerDetection,
                        WebAttributes = settings.WebAttributes,
                        ExtractCVTables = request.ExtractCVTables,
                        ExtractFrameworkTables = request.ExtractFrameworkTables,
                        EnableFullExtraction = settings.EnableFullExtraction,
                        RecoveryCache = request.RecoveryCache
                    };

                    response = await GetElementsAsync(treeNode, analysisRequest, token);

                } catch (Exception ex) {
                    ex.Trace(TraceEventType.Error);
                    throw;
                }

                var elements = response?.Elements;
                // Covers both a null response and an empty element array.
                if (elements is not { Length: > 0 }) return null;

                // elapsed covers configuration loading, framework detection and element
                // extraction; the restart then times the relations step separately.
                sw.Stop();

                var elapsed = sw.ElapsedMilliseconds;
                sw.Restart();

                var features = handler?.GetFeatures() ?? DOMExtractorFrameworkFeatures.Default;
                // Relations run only when enabled, when the handler does not report the Anchors
                // feature, and when at least one input element still has no anchor.
                if (enableDomRelationsAnchors && !features.HasFlag(DOMExtractorFrameworkFeatures.Anchors) && elements.Any(e => e.IsInput() && e.Anchor == null)) {
                    _logger.Info?.Write($"Running DOM relations over {elements.Length} elements");
                    var domRelations = (await _domRelationsService.GetRelationsAsync(elements, token)).ToArray();
                    _logger.Info?.Write($"DOM relations returned {domRelations.Length} relations");
                    CollectAnchorsFromRelations(domRelations, dOMExtractorConfig);
                }

                sw.Stop();
                // elapsed2 holds only the DOM relations step and is reported as
                // TotalTimeSpentAsStringHandler.
                var elapsed2 = sw.ElapsedMilliseconds;
                sw.Restart();

                // Anchors from values are collected after values, and date groups after date-time
                // elements, on the same tree.
                var tree = CreateDOMTree(elements);
                if (settings.EnableGeometricAnchors) {
                    _logger.Info?.Write("Collecting geometrical anchors");
                    _domGeometricAutoAnchorService.SetAutoAnchors(tree);
                }
                if (settings.EnableGroups) {
                    _logger.Info?.Write("Collecting radio groups");
                    _domExtractorRadioService.CollectRadioButtonGroups(tree);
                }
                _logger.Info?.Write("Collecting values");
                _domExtractorValueService.CollectValues(tree);
                if (settings.EnableAutoAnchors) {
                    _logger.Info?.Write("Collecting anchors from values");
                    CollectAutoAnchorFromValue(tree);
                }

                _logger.Info?.Write("Collecting date time elements from tree");
                CollectDateTimeElements(tree);

                if (settings.EnableGroups) {
                    _logger.Info?.Write("Collecting date groups");
                    _domDateGroupService.CollectDateTimeGroups(tree);
                }

                // Elements whose area is not inside the node's position are dropped here, after
                // the tree passes above have already run on the full element set.
                if (!_driverService.GetClippingRegion(request.IndicateData.Node).IsNullOrEmpty()) {
                    var position = await _driverAsyncService.GetPositionAsync(request.IndicateData.Node, false, true);
                    if (position is { IsEmpty: false }) {
                        elements = elements.Where(e => position.Value.Contains(e.Area)).ToArray();
                    }
                }

                // The origin is derived from the image area's location and passed to both
                // conversions, so schema elements and tables share one reference point.
                var origin = request.IndicateData.ImageArea.Location.Minus();
                var schemaElements = GetSchemaElements(elements, settings, origin);
                var schemaTables = GetSchemaTables(elements, origin);

                var domHighlight = GetElementsToHighlight(elements, schemaElements, settings);
                var dom = new Schema(DetectionType.ComputerVision, schemaElements, schemaTables, domHighlight.ToArray())
                {
                    Node = request.IndicateData.Node
                };

                sw.Stop();
                // Adds the time from the tree passes through schema building, so the total leaves
                // out the relations step timed in elapsed2.
                elapsed += sw.ElapsedMilliseconds;

                // Capture detection statistics
                dom.JsonData = new {
                    Url = request.IndicateData.Url,
                    TotalTimeSpentAsString = $"{elapsed}ms",
                    TotalTimeSpentAsStringHandler = $"{elapsed2}ms",
                    TotalInputsByDetectionMethod = elements
                        .Where(e => e.ElementTypeSource != ElementTypeSource.None && e.ElementType.IsInputElement())
                        .GroupBy(e => e.ElementTypeSource)
                        .Select(e => new{ElementType = e.Key, Count = e.Count()}),
                    DataExtractionSources = elements
                        .Where(e => e.Anchor != null || !string.IsNullOrWhiteSpace(e.TextAnchor))
                        .GroupBy(e => e.AnchorType)
                        .Select(e => new{AnchorType = e.Key is AutoAnchorType.None ? "Placeholder" : e.Key.ToString(), Count = e.Count()}),
                    TimeSpentElements = detectionSummaryPerf,
                    Version = Assembly.GetExecutingAssembly().GetName().Version
                };

                // response cannot be null here, because a null response has already returned at
                // the element check.
                dom.DetectionData = new DOMDetectionData {
                    RecoveryCache = new DOMRecoveryCache {
                        ElementDefinitions = response.ElementDefinitions
                    },
                    DOMCVData = response.CVData
                };
                _logger.Verbose?.Write("Done calculating schema");
                result = dom;
            }

            // Non-null only when the scope body ran to completion.
            return result;

            // Used as the request's ProgressAction; it writes to the variable shared with the
            // enclosing method.
            void UpdateDetectionSummary(string summary) {
                detectionSummaryPerf += summary;
            }
        }
    }
}
