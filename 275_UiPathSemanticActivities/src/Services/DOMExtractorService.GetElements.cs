/*
 * Extracts UI elements from a node tree, optionally one top layer at a time, and gathers
 * supporting data: computer-vision elements and tables from a screenshot, tables from a framework
 * handler or from CV, and element updates made by a framework handler. GetElementsAsync asks the
 * JS runner for top layers, extracts each layer in turn and merges the results, giving each layer
 * an id range that starts after the highest id merged so far. GetCVDataAsync asks the vision
 * service only for the features the framework handler does not report, and shifts the results by
 * the image's location. CollectTablesAsync and UpdateElementsAsync defer to the framework handler
 * when its feature flags allow.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Models.CV;

namespace UiPath.Semantic.Activities.Services
{
    internal partial class DOMExtractorService : IDOMExtractorService
    {
        private async Task<AnalysisResponse> GetElementsAsync(IUiNodeX rootNode, AnalysisRequest request, CancellationToken token)
        {
            var tempStopWatch = Stopwatch.StartNew();
            var sessionId = Guid.NewGuid().ToString();
            // The default is the root node with no top layer result, which is used when detection
            // is off or finds no layer nodes.
            var topLayerNodes = new[] { (rootNode, topLayer: default(TopLayerResult)) };

            if (request.EnableTopLayerDetection)
            {
                _logger.Info?.Write("Determining top layer …");

                var topLayers = await _jsRunner.GetTopLayerAsync(rootNode, sessionId);
                _logger.Info?.Write($"Found {topLayers.Length} top layers.");

                // Each phase reports its elapsed time through the progress callback, and the
                // stopwatch is restarted so the next phase is timed on its own.
                request.ProgressAction($"GetTopLayerAsync: {tempStopWatch.ElapsedMilliseconds}ms");
                tempStopWatch.Restart();

                var topLayerNodePairs = await GetTopLayerNodesAsync(rootNode, topLayers, sessionId);
                request.ProgressAction($"GetTopLayerNodesAsync: {tempStopWatch.ElapsedMilliseconds}ms");
                // A null or empty result keeps the single root-node entry, so extraction still
                // runs once over the whole tree.
                if (topLayerNodePairs != null && topLayerNodePairs.Length > 0)
                {
                    topLayerNodes = topLayerNodePairs;
                }
            }

            var elements = new AnalysisResponse();

            foreach ((IUiNodeX node, TopLayerResult topLayerResult) in topLayerNodes)
            {
                // When nothing has been merged yet this yields RootElementId - 1, so the first
                // layer starts at RootElementId. For example, with RootElementId 1 and a first
                // layer that produces ids up to 40, the second layer starts at 41.
                var rootId = elements.Elements.MaxOrDefault(element => element.Id, request.RootElementId - 1);

                bool isInIFrame = request.IsInIFrame;
                if (topLayerResult != null)
                {
                    _logger.Info?.Write($"Top layer found with tag={topLayerResult.Tag}, role={topLayerResult.Role} with sessionId={sessionId}");

                    // An iframe top layer forces IsInIFrame for this layer only, while other
                    // layers keep the value from the request.
                    if ("iframe".Equals(topLayerResult.Tag, StringComparison.OrdinalIgnoreCase))
                    {
                        isInIFrame = true;
                    }
                }

                // The with expression builds a copy, so the caller's request is not changed, and
                // every layer shares one session id.
                var tempRequest = request with
                {
                    RootElementId = rootId + 1,
                    IsInIFrame = isInIFrame,
                    SessionId = sessionId
                };

                var partialElements = await GetElementsFromTopLayerAsync(node, tempRequest, token);
                elements = elements.MergeWith(partialElements);
            }

            return elements;
        }

        async Task<DOMCVData> GetCVDataAsync(ExtractDOMRequest request, DOMSettings settings, IDOMExtractorFramework domExtractorFramework)
        {
            var cvIndicateData = request.IndicateData;
            DOMCVData cvAnalysisOutput = new DOMCVData
            {
                ImageArea = cvIndicateData.ImageArea,
                ImageBase64 = cvIndicateData.ImageBase64
            };

            // If any of these checks fails, the output carries only the image and its area, with
            // no elements or tables.
            if (settings.EnableCVElementDetection &&
                request.EnableCVElementDetection &&
                !string.IsNullOrWhiteSpace(cvAnalysisOutput.ImageBase64) &&
                !cvAnalysisOutput.ImageArea.IsEmpty)
            {
                var offset = cvIndicateData.ImageArea.Location;
                var frameworkFeatures = domExtractorFramework?.GetFeatures() ?? DOMExtractorFrameworkFeatures.None;
                // UI controls are requested only when the handler does not report Controls. A null
                // handler gives None, so controls are requested.
                CvAnalysisType cvFeatures = !frameworkFeatures.HasFlag(DOMExtractorFrameworkFeatures.Controls) ? CvAnalysisType.UIControl : CvAnalysisType.None;

                // CV tables are added when they were asked for and the handler is null or lacks
                // Tables support.
                if (request.ExtractCVTables && !(domExtractorFramework?.GetFeatures().HasFlag(DOMExtractorFrameworkFeatures.Tables) ?? false))
                {
                    cvFeatures |= CvAnalysisType.Table;
                }

                // The vision service is not called when the framework covers every feature that
                // was asked for.
                if (cvFeatures == CvAnalysisType.None)
                {
                    return cvAnalysisOutput;
                }

                var cvResponse = await _computerVisionService.GetAnalysisAsync(cvIndicateData,
                    cvFeatures,
                    System.Threading.CancellationToken.None);

                if (cvResponse?.CvElementData != null && cvFeatures.HasFlag(CvAnalysisType.UIControl))
                {
                    // The overlay is drawn in image coordinates, before any offset, from the word
                    // areas after the first one and the rectangles with Excellent confidence.
                    cvAnalysisOutput.CVAnalysisImageBase64 = _imageDrawingService.DrawElements(
                        cvAnalysisOutput.ImageBase64,
                        cvResponse.WordInfos?
                            .Skip(1)
                            .Select(w => w.Area),
                        cvResponse.CvElementData
                            .Where(e => e.ConfidenceType == VisionConfidenceType.Excellent)
                            .Select(c => c.Rectangle)
                    );

                    // Saving the screenshot is not awaited, so its completion and failures do not
                    // affect the result.
                    _persistenceService.SaveScreenshotAsync(cvAnalysisOutput.CVAnalysisImageBase64, null).DoNotAwait();

                    // Only elements with Excellent confidence are kept, each cloned with its
                    // rectangle shifted by the image area's location.
                    cvAnalysisOutput.Elements =
                        cvResponse.CvElementData
                        .Where(e => e.ConfidenceType == VisionConfidenceType.Excellent)
                        .Select(c => c.Clone(c.Rectangle.OffsetWith(offset)))
                        .ToArray();
                }
                // Tables are filled in even when UI controls were not requested.
                if (cvResponse?.Tables != null)
                {
                    cvAnalysisOutput.Tables = cvResponse.Tables
                        .Select(cvTableData => cvTableData.Offset(offset))
                        .ToArray();
                }
            }

            return cvAnalysisOutput;
        }

        /// <summary>
        /// Framework table extraction takes priority and receives the CV-tables flag itself, while
        /// CV collection is the fallback. When neither applies, nothing is collected.
        /// </summary>
        async Task CollectTablesAsync(AnalysisRequest request, DOMCache cache, CancellationToken token)
        {
            if (request.ExtractFrameworkTables &&
                request.FrameworkHandler is IDOMExtractorFramework frameworkHandler &&
                frameworkHandler.GetFeatures().HasFlag(DOMExtractorFrameworkFeatures.Tables))
            {
                await frameworkHandler.ExtractTablesAsync(cache, request.ExtractCVTables, token);
            }
            else if (request.ExtractCVTables)
            {
                await _domTableExtractionService.CollectTablesByCVAsync(cache, token);
            }
        }

        static async Task UpdateElementsAsync(IDOMExtractorFramework frameworkHandler, DOMCache cache, CancellationToken token)
        {
            if (frameworkHandler == null)
            {
                // A null handler makes this a no-op.
                return;
            }

            var features = frameworkHandler.GetFeatures();

            // Cache session is per indicate the cache elements are only from that session not from the whole screen.
            // Later requests it is fine to use faster cache method
            if (features.HasFlag(DOMExtractorFrameworkFeatures.Controls) ||
                features.HasFlag(DOMExtractorFrameworkFeatures.Anchors))
            {
                await frameworkHandler.UpdateElementsAsync(cache, token);
            }
        }
    }
}
