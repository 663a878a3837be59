/*
 * Turns a computer-vision analysis of a screenshot into a schema of label/value pairs by matching
 * each vision-detected element to the UI automation node found at the same screen point.
 * GetSchemaAsync asks for the analysis. GetDriverDataAsync then builds one DriverData whose Nodes
 * list is changed in place by a fixed sequence of steps: node lookup, de-duplication, radio
 * groups, dropdown click offsets, browser auto anchors, OCR targets, CV anchors, a second lookup
 * that includes anchors, and text reading. Because several steps drop nodes that have no driver
 * node, the order of these calls matters. ToSchema pairs each surviving node with its anchor.
 * GetWordsAsync reuses the lookup and text steps to swap OCR word text for driver text.
 */
using System.Diagnostics;
using System.Drawing;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Text;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Models.CV;
using ClickPointInfo = UiPath.Semantic.Activities.Models.ClickPointInfo;
namespace UiPath.Semantic.Activities.Services
{
    /// <summary>
    /// Holds no per-call state: each call builds its own DriverData, and the fields only hold
    /// injected services.
    /// </summary>
    internal class CVExtractorService : ICVExtractorService
    {
        private readonly IComputerVisionService _computerVisionService;
        private readonly IDriverService _driverService;
        private readonly IDriverAsyncService _driverAsyncService;
        private readonly IConfigService _configService;
        private readonly ISemaJsRunnerService _jsRunner;
        private readonly IRadioButtonGroupDetectionService _radioService;
        private readonly ITaggedLogger _logger;

        public CVExtractorService(IComputerVisionService computerVisionService, IDriverService driverService, IDriverAsyncService driverAsyncService, IConfigService configService, ISemaJsRunnerService jsRunner, ITaggedLoggerFactory loggerFactory, IRadioButtonGroupDetectionService radioService)
        {
            _computerVisionService = computerVisionService;
            _driverService = driverService;
            _driverAsyncService = driverAsyncService;
            _jsRunner = jsRunner;
            _configService = configService;
            _radioService = radioService;
            loggerFactory.TryCreate(nameof(CVExtractorService), out _logger);
        }

        /// <summary>
        /// Runs the whole pipeline on the thread pool. It returns null when the analysis has no
        /// anchor relations, and otherwise returns the schema built from the driver-matched nodes.
        /// </summary>
        public Task<Schema> GetSchemaAsync(ComputerVisionRequest request, CancellationToken token)
        {
            return Task.Run(async () =>
            {
                try
                {
                    var isSource = request.EnableTextBasedTargets;
                    // Labels and shapes/text are always requested. Tables are added only when
                    // text-based targets are enabled and the source table setting is on; with text
                    // targets off, the type is just Labels | ShapesAndText.
                    var cvAnalysisType = CvAnalysisType.Labels | CvAnalysisType.ShapesAndText;
                    if (isSource && _configService.Get().Settings.EnableSourceCVTableDetection)
                        cvAnalysisType |= CvAnalysisType.Tables;
                    var cvResponse = await _computerVisionService.GetAnalysisAsync(request.IndicateElement, cvAnalysisType, token);
                    if (cvResponse.AnchorRelations == null)
                        return null;// cv shared did not found any anchors. let VisionExtractor handle this case

                    _logger.Info?.Write("Run driver analysis");
                    var driverData = await GetDriverDataAsync(cvResponse, request, token);
                    token.ThrowIfCancellationRequested();

                    // When no node survived driver matching for a text-target request, nodes are
                    // rebuilt straight from the CV anchor relations, so the schema then carries CV
                    // text with no driver nodes.
                    if (driverData.Nodes.Count == 0 && isSource)
                    {
                        driverData.Nodes = GetNodesFromCVRelations(cvResponse).ToList();
                    }

                    _logger.Info?.Write("Prepare schema");
                    return ToSchema(driverData);
                }
                catch (Exception exception)
                {
                    // The error is traced and rethrown with a bare throw, which keeps the original
                    // stack trace.
                    exception.Trace(TraceEventType.Error);
                    throw;
                }
            }, token);
        }

        /// <summary>
        /// Runs an OCR-only analysis. It returns an empty array on a null response, on
        /// cancellation, or when there are no words. Without an indicated node the OCR words are
        /// returned as they are; with one, each word is looked up as a driver node and its text is
        /// replaced by the driver text when the driver gives one.
        /// </summary>
        public async Task<IWordInfo[]> GetWordsAsync(ComputerVisionOCRRequest request, CancellationToken token)
        {
            try
            {
                ICvAnalysisResponse response = await _computerVisionService.GetAnalysisAsync(new IndicateElementData
                {
                    ImageBase64 = request.Image.ToBase64(),
                    ImageArea = request.ImageAreaOnScreen,
                    Node = request.IndicatedNode,
                }, CvAnalysisType.Ocr, token);
                if (response == null || token.IsCancellationRequested)
                    return System.Array.Empty<IWordInfo>();

                response.EnsureSuccessStatusCode();

                if (response.WordInfos.IsNullOrEmpty())
                    return System.Array.Empty<IWordInfo>();

                if (request.IndicatedNode == null)
                    return response.WordInfos.Skip(1).ToArray();

                var words = response.WordInfos.Skip(1).Select(w => new CvDriverNodeData { WordInfo = w }).ToList();
                if (words.Count == 0)
                    return System.Array.Empty<IWordInfo>();

                // Nodes gets a copy of the words list holding the same objects, so nodes removed
                // during lookup still appear in words, and text set on matched nodes is seen
                // through words.
                var driverData = new DriverData
                {
                    IsBrowser = await _driverAsyncService.IsBrowserAsync(request.IndicatedNode),
                    CvResponse = response,
                    ImageArea = request.ImageAreaOnScreen,
                    WindowHandles = request.WindowHandles,
                    IndicatedNode = request.IndicatedNode,
                    Nodes = words.ToList()
                };

                // Anchors are not resolved here because word nodes never get a CvAutoAnchor.
                await CollectNodeAndAreaAsync(driverData, false, token);
                // Word nodes have no Element, so their ElementType comes out as Label and they
                // pass the radio, checkbox and input-box filters in CollectDriverTextAsync.
                await CollectDriverTextAsync(driverData, token);

                // A word without driver text keeps its OCR WordInfo; otherwise a new WordInfo
                // pairs the driver text with the OCR area.
                return words.Select(n => n.DriverText == null ? n.WordInfo : (IWordInfo)new WordInfo(n.DriverText, n.WordInfo.Area)).ToArray();
            }
            catch (Exception e)
            {
                e.Trace(TraceEventType.Error);
                throw;
            }
        }

        /// <summary>
        /// Starts only from high-confidence radio button, combobox and checkbox elements.
        /// Checkboxes get "true" or "false" from the Checked flag as their text up front, and
        /// comboboxes get the area of their arrow when one is found. The resulting DriverData is
        /// then passed through each collection step in turn.
        /// </summary>
        private async Task<DriverData> GetDriverDataAsync(ICvAnalysisResponse response, ComputerVisionRequest request, CancellationToken token)
        {
            var perfLogger = _logger.GetPerformanceLogger();
            _ = perfLogger.Info?.Write($"{nameof(GetDriverDataAsync)}.START");

            var driverData = new DriverData
            {
                ImageArea = request.IndicateElement.ImageArea,
                IndicatedNode = request.IndicateElement.Node,
                CvResponse = response,
                Nodes = response.CvElementData.Where(e => e.ConfidenceType == VisionConfidenceType.High && (e.CategoryType == VisionCategoryType.Radiobutton || e.CategoryType == VisionCategoryType.Combobox || e.CategoryType == VisionCategoryType.Checkbox)).Select(e => new CvDriverNodeData
                {
                    Element = e,
                    CvDropDownArrowArea = GetDropDownArrow(e, response),
                    DriverText = e.CategoryType == VisionCategoryType.Checkbox ? e.Flag.HasFlag(CvFlagType.Checked) ? "true" : "false" : null
                }).ToList(),
                IsBrowser = _driverService.IsBrowser(request.IndicateElement.Node),
                TopParentNode = _driverService.GetTopParent(request.IndicateElement.Node),
                WindowHandles = request.WindowHandles,
                AllowTextTargets = request.EnableTextBasedTargets,
                CollectSelectItemInfo = request.CollectDropDownWithDriver,
                CollectInputBoxText = request.CollectInputBoxWithDriver
            };

            // The window is brought forward before the screen-point lookups below, which resolve
            // nodes from desktop coordinates.
            await _driverService.ToForegroundSafe(request.IndicateElement.Node, 0, token);
            _ = perfLogger.Info?.Write("ToForegroundSafe");

            // First lookup covers targets only; any target not found is removed from Nodes.
            await CollectNodeAndAreaAsync(driverData, false, token);
            _ = perfLogger.Info?.Write("CollectNodeAndAreaAsync");

            // De-duplication needs the driver areas found by the lookup above.
            RemoveDuplicateElements(driverData);
            _ = perfLogger.Info?.Write("RemoveDuplicateElements");

            // Radio grouping needs each radio's driver node and area, so it runs after lookup and
            // de-duplication.
            await CollectRadioButtonGroupsAsync(driverData, token);
            _ = perfLogger.Info?.Write("CollectRadioButtonGroupsAsync");

            CollectDropdownInfo(driverData);
            _ = perfLogger.Info?.Write("CollectDropdownInfo");

            // Runs before OCR targets are added, so OCR targets never get a driver auto anchor and
            // rely on CV anchors instead.
            await CollectDriverAutoAnchors(driverData, token);
            _ = perfLogger.Info?.Write("CollectDriverAutoAnchors");

            // OCR targets enter with no driver node; they are looked up in the second pass below.
            AddOcrTargetsIfRequired(driverData);
            _ = perfLogger.Info?.Write("AddOcrTargetsIfRequired");

            AddCvAutoAnchorIfRequired(driverData);
            _ = perfLogger.Info?.Write("AddCvAutoAnchorIfRequired");

            // Need to clean up nodes without an anchor; this could happen doing a partial finish during fetch
            driverData.Nodes.RemoveWhere(d => d.CvAutoAnchor == null && d.DriverAutoAnchor == null);

            // Second lookup now also resolves each CV anchor to a driver node and area, and
            // resolves the OCR targets added above; targets still without a node are removed.
            await CollectNodeAndAreaAsync(driverData, true, token);
            _ = perfLogger.Info?.Write("CollectNodeAndAreaAsync");

            // Needs the anchor driver areas that only the second lookup provides.
            RemoveInvalidTextTargets(driverData, _logger);
            _ = perfLogger.Info?.Write("RemoveInvalidTextTargets");

            // Runs last so text is read for every surviving target and for the CV anchors resolved
            // above.
            await CollectDriverTextAsync(driverData, token);
            _ = perfLogger.Info?.Write("CollectDriverTextAsync");

            _ = perfLogger.Info?.Write($"{nameof(GetDriverDataAsync)}.END");
            return driverData;
        }

        /// <summary>
        /// Keeps the first node for each distinct driver area in list order. For example, two
        /// checkbox detections that resolve to the same driver rectangle leave only the earlier
        /// one. The HashSet compares Rectangle values, not references.
        /// </summary>
        private static void RemoveDuplicateElements(DriverData driverData)
        {
            var foundAreas = new HashSet<Rectangle>();
            driverData.Nodes.RemoveWhere(dn =>
            {
                if (dn.DriverArea == Rectangle.Empty)
                {
                    // doesn't have driver on it yet, can't remove it
                    return false;
                }

                if (foundAreas.Contains(dn.DriverArea))
                    return true; // remove

                foundAreas.Add(dn.DriverArea);
                return false;
            });
        }

        /// <summary>
        /// Only label targets whose CV anchor has a driver area are checked. Such a target is
        /// removed when its driver area equals its anchor's, meaning label and value resolved to
        /// the same element. The number removed is logged.
        /// </summary>
        internal static void RemoveInvalidTextTargets(DriverData driverData, IBaseLogger logger)
        {
            var removed = driverData.Nodes.RemoveWhere(n =>
            {
                if (n.ElementType != UIElementType.Label || n.CvAutoAnchor == null || n.CvAutoAnchor.DriverArea == Rectangle.Empty)
                    return false;

                var removeNode = n.DriverArea == n.CvAutoAnchor.DriverArea;
                if (removeNode)
                    logger.Info?.Write($"Remove text target: '{n.Text}', with anchor: '{n.CvAutoAnchor.Text}' since it's anchor area matches the target area {n.DriverArea}");

                return removeNode;
            });

            logger.Info?.Write($"{nameof(RemoveInvalidTextTargets)}: removed {removed} targets.");
        }

        /// <summary>
        /// Adds one node for each anchor relation whose target is an OCR element. These nodes carry
        /// only the element, with no driver node and no anchor yet.
        /// </summary>
        private void AddOcrTargetsIfRequired(DriverData driverData)
        {
            if (driverData.AllowTextTargets == false)
                return;

            var ocrTargets = driverData.CvResponse.AnchorRelations.Where(r => r.Target is OcrElementData).Select(r => new CvDriverNodeData { Element = r.Target }).ToArray();

            _logger.Info?.Write($"OCR targets -> added {ocrTargets.Length} elements");
            driverData.Nodes.AddRange(ocrTargets);
        }

        /// <summary>
        /// Gives a CV anchor to nodes with no driver anchor, or with a driver anchor that needs no
        /// node, such as one taken from an attribute. The anchor is the first anchor of the first
        /// relation whose Target is == to the node's Element. Nodes with a label-based driver
        /// anchor are skipped, and nodes with no matching relation or no anchors keep a null CV
        /// anchor.
        /// </summary>
        private static void AddCvAutoAnchorIfRequired(DriverData driverData)
        {
            driverData.Nodes
                .Where(d => d.DriverAutoAnchor == null || d.DriverAutoAnchor.IsNodeRequired == false)
                .ForEach(d =>
                {
                    IWordInfo wordInfo = driverData.CvResponse.AnchorRelations.FirstOrDefault(r => r.Target == d.Element)?.Anchors?.FirstOrDefault();
                    if (wordInfo == null)
                        return;

                    d.CvAutoAnchor = new CvAutoAnchor { WordInfo = wordInfo };
                });
        }

        /// <summary>
        /// Browser only. Each node without a driver anchor is sent to the JS runner with the marker
        /// "{sessionId}_idx_{i}", where i is the node's position in Nodes. Found anchors are
        /// grouped by iframe id. When any anchor is a label, label elements whose AutoAnchor
        /// attribute starts with the session id are found per iframe. The marker index is read back
        /// from each label to fill in the anchor's Node and NodeArea.
        /// </summary>
        private async Task CollectDriverAutoAnchors(DriverData driverData, CancellationToken token)
        {
            // Driver auto anchor is only available for browser
            if (driverData.IsBrowser == false)
                return;

            var nodes = driverData.Nodes;
            // A new id per call ties the wildcard selector below to this call's markers.
            var sessionId = Guid.NewGuid().ToString();
            var iframes = new Dictionary<string, List<CvDriverNodeData>>();

            for (int i = 0; i < nodes.Count; i++)
            {
                // Nodes that already have a driver anchor, such as radio groups, are not sent to
                // the JS runner.
                var autoAnchor = nodes[i].DriverAutoAnchor;
                if (autoAnchor == null)
                {
                    var result = await _jsRunner.DetectAutoAnchor(nodes[i].DriverNode, $"{sessionId}_idx_{i}");

                    if (result != null)
                    {
                        // Found 
                        nodes[i].DriverAutoAnchor = new DriverAutoAnchor { Attribute = result.Attribute, Text = result.Value, IsNodeRequired = result.IsLabel };
                        nodes[i].Placeholder = result.Placeholder;

                        _logger.Info?.Write($"AutoAnchor found -> Text: {result.Value}, Attribute: {result.Attribute}, IsLabel: {result.IsLabel}, Placeholder: {result.Placeholder}");

                        if (string.IsNullOrWhiteSpace(result.IFrameId))
                        {
                            // An empty iframe id is stored as "main", which the search below maps
                            // to the top parent node.
                            result.IFrameId = "main";
                        }
                        else
                        {
                            _logger.Info?.Write("AutoAnchor iframe marker " + result.IFrameId);
                        }

                        // Add to iframes for later driver resolving, otherwise, selector won't find driver node
                        if (!iframes.TryGetValue(result.IFrameId, out var list))
                        {
                            iframes[result.IFrameId] = list = new();
                        }
                        list.Add(nodes[i]);
                    }
                }
            }

            // No label node is required. No need to search driver
            if (nodes.All(n => n.DriverAutoAnchor?.IsNodeRequired != true))
            {
                return;
            }

            // Now need to find driver
            var selectorData = new PartialSelectorData
            {
                FindAll = true,
                Selector = $"<{"webctrl"} tag='label' {UiNodeAttribute.AutoAnchor}='{sessionId}*'/>"
            };

            // Each iframe group is searched on its own; a group with nothing to match is skipped
            // and the remaining iframes are still searched.
            foreach (var iframe in iframes)
            {
                if (iframe.Value.All(n => n.DriverAutoAnchor?.IsNodeRequired != true))
                {
                    // No label node is required. No need to search driver.
                    continue;
                }

                var iframeId = iframe.Key;

                _logger.Info?.Write($"{nameof(CollectDriverAutoAnchors)} -> Find labels by selector: [{selectorData.Selector}] for iframe={iframeId}");

                // For `main`, search from `topParent`. This mean multiFindAsync is executed twice and 2nd time returns empty result.
                var parent = driverData.TopParentNode;
                // Every node in a group shares the iframe id, so the first node's frame parent
                // serves for the whole group.
                if (iframeId != "main")
                {
                    // We know the label is located inside that iframe, we can search from the iframe parent
                    parent = await _driverAsyncService.GetFrameParentAsync(iframe.Value[0].DriverNode);
                }

                // A missing or empty response skips only this iframe; the others are still
                // searched.
                var uiNodeMatchResponses = await _driverAsyncService.MultiFindAsync(parent, new[] { selectorData }, NWaitForReady.None, NElementVisibility.FullyInView, 0, token);
                if (uiNodeMatchResponses == null || !uiNodeMatchResponses.TryGetValue(selectorData, out var uiNodeMatchResponse))
                {
                    continue;
                }

                // Matches without a node are dropped before their attributes are read in one
                // batch.
                var uiNodes = uiNodeMatchResponse.Matches.Where(m => m.NodeX != null).Select(m => m.NodeX).ToArray();
                var nodeAttributes = await _driverService.GetAttributeAsync<string>(uiNodes, UiNodeAttribute.AutoAnchor);
                foreach (var kvp in nodeAttributes)
                {
                    if (!TryGetAutoAnchorIndex(kvp.Value, out int index))
                    {
                        var labelText = index >= 0 && index < nodes.Count ? nodes[index].DriverAutoAnchor?.Text : null;
                        _logger.Error?.Write($"{nameof(CollectDriverAutoAnchors)} -> could not extract index from {kvp.Value}; could not match label for {labelText}");
                        continue;
                    }
                    // A label whose position cannot be read gets Rectangle.Empty as its area.
                    var nodeArea = _driverService.GetPosition(kvp.Key) ?? Rectangle.Empty;

                    // The parsed index addresses the position in Nodes used when the marker was
                    // built.
                    nodes[index].DriverAutoAnchor.Node = kvp.Key;
                    nodes[index].DriverAutoAnchor.NodeArea = nodeArea;
                    _logger.Info?.Write($"{nameof(CollectDriverAutoAnchors)} -> matched label driver node for {nodes[index].DriverAutoAnchor.Text}");

                }
            }
        }

        /// <summary>
        /// Reads the number after the last underscore. For example, a marker "&lt;guid&gt;_idx_7"
        /// yields 7. A Guid string holds no underscore, so the last underscore is always the one
        /// before the index. The method returns false for empty or whitespace input, for no
        /// underscore, or for a suffix that is not an integer. index stays -1 in the first two
        /// cases and is 0 after a failed parse.
        /// </summary>
        private static bool TryGetAutoAnchorIndex(string autoAnchorValue, out int index)
        {
            index = -1;

            if (string.IsNullOrWhiteSpace(autoAnchorValue))
                return false;

            // the auto anchor format is {sessionId}_idx_{index}
            // So we need to take {index} as index
            var lastIndexOf = autoAnchorValue.LastIndexOf('_');
            if (lastIndexOf == -1)
                return false;

            var indexString = autoAnchorValue.Substring(lastIndexOf + 1);

            // try to parse index
            return int.TryParse(indexString, out index);
        }

        /// <summary>
        /// Looks up nodes that have no driver node yet, plus, when asked, CV anchors without one.
        /// Each CV area centre is offset by the screenshot's desktop location. For example, CvArea
        /// (10,20,40,10) has centre (30,25); with ImageArea at (100,200) the point queried is
        /// (130,225). Matches are filtered by subsystem and size, and targets still without a node
        /// are removed from Nodes at the end. Unresolved anchors are not removed.
        /// </summary>
        private async Task CollectNodeAndAreaAsync(DriverData driverData, bool includeCvAutoAnchors, CancellationToken token)
        {
            var nodesToCollect = new List<IDriverNodeInfo>();
            nodesToCollect.AddRange(driverData.Nodes.Where(d => d.DriverNode == null));

            if (includeCvAutoAnchors)
                nodesToCollect.AddRange(driverData.Nodes.Where(d => d.CvAutoAnchor != null && d.CvAutoAnchor.DriverNode == null).Select(d => d.CvAutoAnchor));

            if (nodesToCollect.Count == 0)
                return; // all driver nodes found

            var points = nodesToCollect.Select(d =>
            {
                var point = d.CvArea.Center();
                point.Offset(driverData.ImageArea.Location);
                var purpose = GetSelectionElementPurpose(d);
                return new FromScreenPointData(point, purpose);
            }).ToArray();

            // Results are read by index, in the same order as the points passed in.
            var foundNodes = (await _driverService.FromScreenPointsAsync(points, driverData.WindowHandles, token)).ToArray();

            var cleanDesktopArea = driverData.ImageArea;
            for (var index = 0; index < foundNodes.Length; index++)
            {
                var foundNode = foundNodes[index];
                if (foundNode == null)
                    continue;

                // In a browser only webctrl nodes are kept; for other apps any subsystem is
                // accepted.
                if (driverData.IsBrowser && _driverService.GetSubsystem(foundNode) != "webctrl")
                {
                    // Skip/ignore non webctrl subsystem nodes. Subsystem can be webfront if the node belongs to another process.
                    // For non browsers, it could be any other subsystem since they don't have webctrl subsystem
                    continue;
                }

                var foundNodeArea = _driverService.GetPosition(foundNode, captureOutOfScreen: false);
                if (foundNodeArea == Rectangle.Empty)
                    continue;

                var nodeInfo = nodesToCollect[index];

                // A node more than three times max(30, CV height) tall, or as tall or as wide as
                // the screenshot, is treated as a container and skipped. For example, a CV height
                // of 12 gives a threshold of 30, so driver heights over 90 are rejected.
                var areaThreshold = Math.Max(30, nodeInfo.CvArea.Height);
                if (foundNodeArea.Height > (areaThreshold * 3) // too big height
                    || foundNodeArea.Height >= cleanDesktopArea.Height
                    || foundNodeArea.Width >= cleanDesktopArea.Width)
                {
                    continue;
                }

                nodeInfo.DriverNode = foundNode;
                nodeInfo.DriverArea = foundNodeArea;
            }

            // remove nodes without a driver node (= couldn't be distinguished reliably enough by the program)
            driverData.Nodes.RemoveWhere(d => d.DriverNode == null);
        }

        /// <summary>
        /// Reads text in one batch for targets that have a driver node and no text yet. Radio
        /// buttons and checkboxes are left out, and input boxes are included only when
        /// CollectInputBoxText is set. Resolved CV anchors without text are read too. A value of
        /// "checked" or "unchecked" is replaced by Name, or by HtmlVisibleInnerText in a browser;
        /// if that is blank the node is left unchanged. Whitespace-only text is never stored.
        /// </summary>
        private async Task CollectDriverTextAsync(DriverData data, CancellationToken token)
        {
            var nodes = data.Nodes
                .Where(d => string.IsNullOrWhiteSpace(d.DriverText) && d.DriverNode != null && !IsRadioButton(d.Element) && !IsCheckbox(d.Element) && (data.CollectInputBoxText || d.ElementType != UIElementType.InputBox))
                .OfType<IDriverNodeInfo>()
                .ToList();

            nodes.AddRange(data.Nodes.Where(d => d.CvAutoAnchor?.DriverNode != null && string.IsNullOrWhiteSpace(d.CvAutoAnchor.DriverText)).Select(d => d.CvAutoAnchor));

            var driverTexts = await _driverService.GetAttributeAsync<string>(nodes.Select(d => d.DriverNode), UiNodeAttribute.Text);
            foreach (var node in nodes)
            {
                // Cancellation is checked per node only after the batch read has finished.
                token.ThrowIfCancellationRequested();
                if (driverTexts?.TryGetValue(node.DriverNode, out var text) != true || text == null)
                {
                    continue;
                }

                var val = text.Trim();

                if (val == "checked" || val == "unchecked")
                {
                    UiNodeAttribute textAttribute = UiNodeAttribute.Name;
                    if (data.IsBrowser)
                        textAttribute = UiNodeAttribute.HtmlVisibleInnerText;

                    var realVal = _driverService.GetAttribute<string>(node.DriverNode, textAttribute)?.Trim();
                    if (string.IsNullOrWhiteSpace(realVal))
                    {
                        continue;
                    }
                    val = realVal;
                }
                if (!string.IsNullOrWhiteSpace(val))
                    node.DriverText = val;
            }
        }

        /// <summary>
        /// Builds one node per anchor relation, without driver data. A checkbox gets "true" or
        /// "false", another CV element gets the merged words over its rectangle, an OCR element
        /// gets its own text, and any other target gets an empty string. The CV anchor is the
        /// relation's first anchor, or null when there is none. Tables then follow as synthetic
        /// high-confidence Table elements. The sequence is lazy; the caller materialises it with
        /// ToList.
        /// </summary>
        private static IEnumerable<CvDriverNodeData> GetNodesFromCVRelations(ICvAnalysisResponse cvResponse)
        {
            foreach (var relation in cvResponse.AnchorRelations)
            {
                string text = string.Empty;
                if (relation.Target is CvElementData elementData)
                {
                    if (elementData.CategoryType == VisionCategoryType.Checkbox)
                    {
                        // Like GetDriverDataAsync this checks for the checked flag, so extra
                        // flags do not change the value.
                        text = elementData.Flag.HasFlag(CvFlagType.Checked) ? "true" : "false";
                    }
                    else
                    {
                        // Use full merged text from the CV shared. Relation anchor could be only the first word of the full text
                        text = cvResponse.GetMergedWordByArea(relation.Target.Rectangle);
                    }
                }
                else if (relation.Target is OcrElementData ocrElementData)
                {
                    text = ocrElementData.Text;
                }

                yield return new()
                {
                    Element = relation.Target,
                    DriverText = text,
                    CvAutoAnchor = new CvAutoAnchor
                    {
                        WordInfo = relation.Anchors.FirstOrDefault()
                    }
                };
            }

            // Add tables to nodes. They will be later mapped to raw elements -> schema elements
            if (cvResponse.Tables != null)
            {
                // Pre-increment numbers the tables from one, giving labels Table_1, Table_2 and so
                // on, each with an empty anchor area.
                var tableCount = 0;
                foreach (var table in cvResponse.Tables)
                {
                    yield return new()
                    {
                        Element = new CvElementData
                        {
                            Rectangle = table.Area,
                            CategoryType = VisionCategoryType.Table,
                            ConfidenceType = VisionConfidenceType.High
                        },
                        CvAutoAnchor = new CvAutoAnchor
                        {
                            WordInfo = new WordInfo($"{"Table"}_{++tableCount}", Rectangle.Empty)
                        }
                    };
                }
            }
        }

        /// <summary>
        /// For each node, adds an anchor label and then its target to the raw elements, so that
        /// list alternates anchor, target. The anchor node prefers the CV anchor's driver node,
        /// then the driver anchor node. Its text prefers CV anchor driver text, then driver anchor
        /// text, then CV word text. Tables are passed as null because CV tables already appear as
        /// nodes.
        /// </summary>
        private static Schema ToSchema(DriverData data)
        {
            var schemaElements = new List<SchemaElement>();
            var rawElements = new List<RawUiNodeElement>();

            foreach (var node in data.Nodes)
            {
                var anchor = new RawUiNodeElement
                {
                    ElementType = UIElementType.Label,
                    Node = node.CvAutoAnchor?.DriverNode ?? node.DriverAutoAnchor?.Node,
                    Text = node.CvAutoAnchor?.DriverText ?? node.DriverAutoAnchor?.Text ?? node.CvAutoAnchor?.WordInfo?.Text,
                    Area = node.GetAnchorArea(),
                };
                rawElements.Add(anchor);

                var target = new RawUiNodeElement
                {
                    ElementType = node.ElementType,
                    Text = GetTargetText(data, node, anchor),
                    TextAnchor = node.Placeholder,
                    Area = node.GetArea(),
                    Node = node.DriverNode,
                    RadioButtonsInfo = node.RadioButtonsInfo,
                    ClickPointInfo = node.ClickPointInfo,
                    Anchor = anchor
                };
                rawElements.Add(target);

                if (target.ElementType == UIElementType.Label)
                {
                    if (!string.IsNullOrWhiteSpace(anchor.Text) && !string.IsNullOrWhiteSpace(target.Text))
                    {
                        // Strips the label prefix when the target area contains the anchor area at
                        // the 0.8 ratio. For example, target "Name John" with anchor "Name"
                        // becomes "John".
                        if (target.Area.Contains(anchor.Area, 0.8))
                        {
                            if (target.Text.StartsWith(anchor.Text))
                            {
                                target.Text = target.Text.Substring(anchor.Text.Length).TrimStart();
                            }
                        }
                        if (anchor.ElementType == UIElementType.Label && !string.IsNullOrWhiteSpace(target.Text) && anchor.Area.Contains(target.Area, 0.8))
                        {
                            // if the anchor contains the target, remove the target text from the anchor
                            if (anchor.Text.EndsWith(target.Text))
                            {
                                anchor.Text = anchor.Text.Substring(0, anchor.Text.Length - target.Text.Length).TrimEnd();
                            }
                        }
                    }
                }

                // target.Text is only available after the above statements
                schemaElements.Add(new SchemaElement(anchor.Text)
                {
                    Value = target.Text,
                    Bounds = node.CvArea,
                    RawElement = target,
                    RawLabel = anchor,
                    KeyBounds = node.GetAnchorArea().OffsetWith(data.ImageArea.Location.Minus())
                });
            }

            return new Schema(DetectionType.ComputerVision, schemaElements.ToArray(), tables: null, rawElements.ToArray());
        }

        /// <summary>
        /// Collect drop down select item info if required
        /// </summary>
        private void CollectDropdownInfo(DriverData data)
        {
            if (!data.IsBrowser)
                return;

            // Read once from the first dropdown node and reused for the others. The offset is the
            // CV arrow centre, moved to desktop coordinates, minus the driver node centre, divided
            // by the scale. For example, arrow x 350, node x 300 and scale 1.25 give ArrowOffsetX
            // 40.
            float scale = 0; // scale for offset ratio calculation (CV vs native)
            foreach (var node in data.Nodes)
            {
                if (node.IsCvDropDown)
                {
                    // Click the drop down to open dropdown list for automation. There is a limit to calculate the exact offset on the first CV selector,
                    // but the number generally works next round unless there is a serious border issue
                    var nodeCenter = node.DriverArea.Center();
                    var arrowCenter = node.CvDropDownArrowArea.Center();
                    arrowCenter.Offset(data.ImageArea.Location);

                    if (scale == 0)
                    {
                        scale = _driverService.GetAttribute<float>(node.DriverNode, UiNodeAttribute.ScaleFactor);
                    }
                    node.ClickPointInfo = new ClickPointInfo
                    {
                        ArrowOffsetX = (int)Math.Round((arrowCenter.X - nodeCenter.X) / scale),
                        ArrowOffsetY = (int)Math.Round((arrowCenter.Y - nodeCenter.Y) / scale)
                    };
                }
            }
        }

        /// <summary>
        /// Browser only. Each resolved radio node not already covered by a found group is handed to
        /// the radio service together with a snapshot of all node driver areas. A found group
        /// replaces the node's area with the group area. Its node becomes the selected item's node,
        /// or the first item's, and its text becomes the selected label or an empty string. It also
        /// gets a label driver anchor that needs a node, so the CV anchor and JS anchor steps skip
        /// it. Radios left ungrouped are removed.
        /// </summary>
        private async Task CollectRadioButtonGroupsAsync(DriverData driver, CancellationToken token)
        {
            // Radio button is only available for browser
            if (!driver.IsBrowser)
                return;

            // Radio button processing is only possible after driver till node is found

            var driverAreas = driver.Nodes.Select(x => x.DriverArea).ToArray();
            var radioNodes = driver.Nodes.Where(x => x.DriverNode != null && IsRadioButton(x.Element)).ToArray();
            foreach (var nodeData in radioNodes)
            {
                token.ThrowIfCancellationRequested();

                // If any radio node already positioned and driver area contains this node's driver area (weird detection), skip this node
                // (cv shared already detected ~95% of groups together)
                if (radioNodes.Any(r => r != nodeData && r.RadioButtonsInfo != null && r.DriverArea.Contains(nodeData.DriverArea)))
                {
                    continue;
                }

                var radioGroupInfo = await _radioService.FindRadioGroupsWithLabel(nodeData.DriverNode, driverAreas, token);
                if (radioGroupInfo != null)
                {
                    nodeData.RadioButtonsInfo = radioGroupInfo;
                    nodeData.DriverAutoAnchor = new DriverAutoAnchor
                    {
                        Text = radioGroupInfo.GroupLabelText,
                        Node = radioGroupInfo.GroupLabel,
                        NodeArea = radioGroupInfo.GroupLabelDriverArea ?? Rectangle.Empty,
                        IsNodeRequired = true
                    };
                    var radioArea = radioGroupInfo.Items.OfType<RadioItemInfo>().GetRadioArea();
                    nodeData.DriverArea = radioArea;

                    var selectedNode = radioGroupInfo.SelectedItem?.RadioNode ?? radioGroupInfo.Items.FirstOrDefault()?.RadioNode;
                    if (selectedNode != null)
                    {
                        nodeData.DriverNode = selectedNode;
                    }
                    nodeData.DriverText = radioGroupInfo.SelectedItem?.LabelText ?? string.Empty;
                }
            }

            // remove all radio buttons that aren't included in a radio group
            driver.Nodes.RemoveWhere(d => IsRadioButton(d.Element) && d.RadioButtonsInfo == null);
        }

        /// <summary>
        /// A CV dropdown is looked up for clicking with GetElement. Comboboxes and radio buttons
        /// use ClickOnCombobox, and everything else uses None.
        /// </summary>
        private static SelectionElementPurpose GetSelectionElementPurpose(IDriverNodeInfo nodeInfo)
        {
            // Drop down has to be able to be clicked
            if (nodeInfo.IsCvDropDown)
                return SelectionElementPurpose.GetElement;

            return nodeInfo.ElementType switch
            {
                UIElementType.Combobox => SelectionElementPurpose.ClickOnCombobox,
                UIElementType.RadioButton => SelectionElementPurpose.ClickOnCombobox,
                _ => SelectionElementPurpose.None,
            };
        }

        /// <summary>
        /// Uses driver text, else OCR element text. For an input box with no text, when input box
        /// text is enabled, it joins with spaces the CV words (first entry skipped) that overlap
        /// the node's CV area at 0.8. For example, words "john" and "smith" give "john smith". It
        /// returns null when no source gives text.
        /// </summary>
        private static string GetTargetText(DriverData data, CvDriverNodeData node, RawUiNodeElement anchor)
        {
            var text = node.DriverText ?? (node.Element as OcrElementData)?.Text;

            // input box automation doesn't contain useful text information -> get text detected by cv; skip words detected as anchors
            if (node.ElementType == UIElementType.InputBox && text.IsNullOrEmpty() && data.CollectInputBoxText)
            {
                var words = data.CvResponse.WordInfos.Skip(1).Where(w => node.CvArea.Overlaps(w.Area, 0.8)).ToArray();
                if (words.Length > 0)
                {
                    return words.Select(w => w.Text).Aggregate((s1, s2) => s1 + ' ' + s2);
                }
            }
            return text;
        }

        /// <summary>
        /// For a combobox, returns the first high-confidence combobox arrow contained in it at the
        /// 0.8 ratio. Otherwise it returns Rectangle.Empty, which makes IsCvDropDown false.
        /// </summary>
        private static Rectangle GetDropDownArrow(CoreElementData element, ICvAnalysisResponse response)
        {
            if (element is CvElementData singleCvData && singleCvData.CategoryType == VisionCategoryType.Combobox)
            {
                return (response.CvElementData.FirstOrDefault(e => e.CategoryType == VisionCategoryType.ComboboxArrow && e.ConfidenceType == VisionConfidenceType.High &&
                element.Rectangle.Contains(e.Rectangle, 0.8))
                    )?.Rectangle ?? Rectangle.Empty;
            }

            return Rectangle.Empty;
        }

        private static bool IsRadioButton(CoreElementData element) =>
            element is CvElementData singleCvData && singleCvData.CategoryType == VisionCategoryType.Radiobutton;

        private static bool IsCheckbox(CoreElementData element) =>
            element is CvElementData singleCvData && singleCvData.CategoryType == VisionCategoryType.Checkbox;

        /// <summary>
        /// State shared by every pipeline step; the steps change Nodes and the nodes inside it in
        /// place.
        /// </summary>
        internal class DriverData
        {
            /// <summary>
            /// CV target nodes
            /// </summary>
            public List<CvDriverNodeData> Nodes { get; set; }

            /// <summary>
            /// Indicated target node
            /// </summary>
            public IUiNodeX IndicatedNode { get; set; }

            /// <summary>
            /// Indicated target host app parent node 
            /// </summary>
            public IUiNodeX TopParentNode { get; set; }

            /// <summary>
            /// Desktop area of the taken screenshot
            /// </summary>
            public Rectangle ImageArea { get; set; }

            /// <summary>
            /// Parent windows for implicit target search
            /// </summary>
            public IntPtr[] WindowHandles { get; set; }

            /// <summary>
            /// CV response
            /// </summary>
            public ICvAnalysisResponse CvResponse { get; set; }

            /// <summary>
            /// Flag whether the indicated node is browser
            /// </summary>
            public bool IsBrowser { get; set; }

            /// <summary>
            /// Select target text process requires IFrameId that works only for browser
            /// </summary>
            public bool AllowTextTargets { get; set; }

            /// <summary>
            /// Containing the toggle to record combobox items
            /// </summary>
            public bool CollectSelectItemInfo { get; set; }

            /// <summary>
            /// Enable getting the input box text values
            /// </summary>
            public bool CollectInputBoxText { get; set; }
        }

        /// <summary>
        /// One candidate target with its driver match and its two possible anchors, a driver auto
        /// anchor and a CV anchor.
        /// </summary>
        internal class CvDriverNodeData : IDriverNodeInfo
        {
            /// <summary>
            /// CV detected word (ocr)
            /// </summary>
            public IWordInfo WordInfo { get; set; }

            /// <summary>
            /// In case CV detection type is CustomWithOcr, contain CV detection result
            /// </summary>
            public CoreElementData Element { get; set; }

            /// <summary>
            /// CV detected combobox
            /// </summary>
            public bool IsCvDropDown => !CvDropDownArrowArea.IsEmpty;

            /// <summary>
            /// Area info for CV detected comboboxes
            /// </summary>
            public Rectangle CvDropDownArrowArea { get; set; }

            /// <summary>
            /// Desktop area for CV detected element
            /// </summary>
            public Rectangle CvArea => WordInfo?.Area ?? Element?.Rectangle ?? Rectangle.Empty;

            public IUiNodeX DriverNode { get; set; }
            /// <summary>
            /// Rectangle.Empty marks an area not yet resolved; RemoveDuplicateElements and GetArea
            /// rely on this.
            /// </summary>
            public Rectangle DriverArea { get; set; } = Rectangle.Empty;
            public string DriverText { get; set; }
            public string Placeholder { get; set; }
            /// <summary>
            /// Recomputed on each read, so it becomes RadioButton once a radio group is attached.
            /// </summary>
            public UIElementType ElementType => GetElementType();
            public DriverAutoAnchor DriverAutoAnchor { get; set; }
            public CvAutoAnchor CvAutoAnchor { get; set; }
            public RadioButtonGroupInfo RadioButtonsInfo { get; set; } = null;


            public ClickPointInfo ClickPointInfo { get; set; } = null;
            /// <summary>
            /// Prefers driver text, then OCR element text, then word text.
            /// </summary>
            public string Text => DriverText ?? (Element as OcrElementData)?.Text ?? WordInfo?.Text;

            /// <summary>
            /// Falls back to the CV area until a driver area has been found.
            /// </summary>
            public Rectangle GetArea() => DriverArea != Rectangle.Empty ? DriverArea : CvArea;

            /// <summary>
            /// Returns the first non-empty area among the driver anchor node area, the CV anchor
            /// driver area and the CV anchor word area, else Rectangle.Empty.
            /// </summary>
            public Rectangle GetAnchorArea()
            {
                foreach (var area in GetPotentialAnchorAreas())
                {
                    if (!area.IsNullOrEmpty())
                        return area.Value;
                }
                
                return Rectangle.Empty;
            }

            private IEnumerable<Rectangle?> GetPotentialAnchorAreas()
            {
                yield return DriverAutoAnchor?.NodeArea;
                yield return CvAutoAnchor?.DriverArea;
                yield return CvAutoAnchor?.WordInfo?.Area;
            }

            public override string ToString()
            {
                var type = (Element as CvElementData)?.CategoryType.ToString();
                if (type != null)
                    type += ", ";
                // Gives, for example, "Checkbox, Text=true, Area=…"; for non-CV elements the
                // category part is left out.
                return $"{type}Text={Text}, Area={CvArea}";
            }

            /// <summary>
            /// The checks run in order: radio group, then CV dropdown, then CV category, with Label
            /// for OCR and word nodes.
            /// </summary>
            private UIElementType GetElementType()
            {
                if (RadioButtonsInfo != null)
                    return UIElementType.RadioButton;

                if (IsCvDropDown)
                    return UIElementType.Combobox; // dropdown can contain any type element

                if (Element is CvElementData cvEl)
                    return cvEl.CategoryType.ToUIElementType();

                return UIElementType.Label; // OCR
            }
        }

        /// <summary>
        /// Anchor found in the page. IsNodeRequired comes from the JS runner's IsLabel or is true
        /// for radio groups. Node and NodeArea are filled in by the label search or by the radio
        /// group.
        /// </summary>
        internal class DriverAutoAnchor
        {
            public string Attribute { get; set; }
            public string Text { get; set; }
            public bool IsNodeRequired { get; set; }
            public IUiNodeX Node { get; set; }
            public Rectangle NodeArea { get; set; }
        }

        /// <summary>
        /// A CV-detected label next to a target. It is always a Label and never a dropdown, and it
        /// is resolved by CollectNodeAndAreaAsync when anchors are included.
        /// </summary>
        internal class CvAutoAnchor : IDriverNodeInfo
        {
            /// <summary>
            /// CV detected word (ocr)
            /// </summary>
            public IWordInfo WordInfo { get; set; }

            public Rectangle CvArea => WordInfo?.Area ?? Rectangle.Empty;

            public bool IsCvDropDown => false;
            public IUiNodeX DriverNode { get; set; }
            public Rectangle DriverArea { get; set; } = Rectangle.Empty;
            public string DriverText { get; set; }
            public UIElementType ElementType => UIElementType.Label;

            public string Text => DriverText ?? WordInfo?.Text;
        }

        /// <summary>
        /// Lets targets and CV anchors share the same lookup and text-reading code.
        /// </summary>
        private interface IDriverNodeInfo
        {
            Rectangle CvArea { get; }
            bool IsCvDropDown { get; }

            IUiNodeX DriverNode { get; set; }
            Rectangle DriverArea { get; set; }
            string DriverText { get; set; }

            UIElementType ElementType { get; }
        }
    }
}
