using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Contracts;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.UIAutomationNext.API.Models;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.Semantic.Activities.Services
{
    internal partial class DOMExtractorService : IDOMExtractorService
    {
        private const int TextElementMaxLength = 500;

        private readonly IDriverService _driverService;
        private readonly IDriverAsyncService _driverAsyncService;
        private readonly IPersistenceService _persistenceService;
        private readonly IPdfService _pdfService;
        private readonly ITaggedLogger _logger;
        private readonly ISemaJsRunnerService _jsRunner;
        private readonly IServerConfigurationService _serverConfigurationService;
        private readonly IDOMRelationsService _domRelationsService;
        private readonly IComputerVisionService _computerVisionService;
        private readonly IDOMExtractorRadioService _domExtractorRadioService;
        private readonly IDOMExtractorValueService _domExtractorValueService;
        private readonly IDOMDateGroupService _domDateGroupService;
        private readonly IDOMDateTimeService _domDateTimeService;
        private readonly IDOMGeometricAutoAnchor _domGeometricAutoAnchorService;
        private readonly IDOMExtractorFrameworkService _domFrameworkService;
        private readonly IDOMTableExtractionService _domTableExtractionService;
        private readonly IDOMClickPointInfoService _domClickPointInfoService;
        private readonly IBrowserDebuggerScopeFactory _browserDebuggerScopeFactory;
        private readonly IApplicationConfigProvider _applicationConfigProvider;
        private readonly IImageDrawingService _imageDrawingService;

        public DOMExtractorService(
            IDriverService driverService,
            IDriverAsyncService driverAsyncService,
            IPersistenceService persistenceService,
            IPdfService pdfService,
            ITaggedLoggerFactory factory,
            ISemaJsRunnerService jsRunner,
            IDOMRelationsService domRelationsService,
            IComputerVisionService computerVisionService,
            IDOMExtractorRadioService domExtractorRadioService,
            IDOMExtractorValueService domExtractorTextService,
            IServerConfigurationService serverConfigurationService,
            IDOMDateGroupService domDateGroupService,
            IDOMGeometricAutoAnchor domGeometricAutoAnchorService,
            IDOMDateTimeService domDateTimeService,
            IDOMExtractorFrameworkService domFrameworkService,
            IDOMTableExtractionService domTableExtractionService,
            IDOMClickPointInfoService domClickPointInfoService,
            IBrowserDebuggerScopeFactory browserDebuggerScopeFactory,
            IApplicationConfigProvider applicationConfigProvider,
            IImageDrawingService imageDrawingService)
        {
            _driverService = driverService;
            _driverAsyncService = driverAsyncService;
            _persistenceService = persistenceService;
            _pdfService = pdfService;
            _jsRunner = jsRunner;
            _domRelationsService = domRelationsService;
            _computerVisionService = computerVisionService;
            _serverConfigurationService = serverConfigurationService;
            _browserDebuggerScopeFactory = browserDebuggerScopeFactory;
            _applicationConfigProvider = applicationConfigProvider;
            _domExtractorRadioService = domExtractorRadioService;
            _domExtractorValueService = domExtractorTextService;
            _domDateGroupService = domDateGroupService;
            _domDateTimeService = domDateTimeService;
            _domFrameworkService = domFrameworkService;
            _domGeometricAutoAnchorService = domGeometricAutoAnchorService;
            _domTableExtractionService = domTableExtractionService;
            _domClickPointInfoService = domClickPointInfoService;
            _imageDrawingService = imageDrawingService;
            _logger = factory.Create<DOMExtractorService>();
        }

        public async Task<Schema> GetSchemaAsync(ExtractDOMRequest request, CancellationToken token)
        {
            _logger.Verbose?.Write("Begin get schema async");

            // The DOM extractor settings come from the application configuration for this
            // request's indicate data.
            var c = await _applicationConfigProvider.GetConfiguration(request.IndicateData).ConfigureAwait(false);

            return await GetSchemaAsync(request, c.DOMExtractor, token).ConfigureAwait(false);
        }

        // Another version's members (the same signatures stand in the other parts of this class); they call members this version lacks.
#if DOM_OTHER_VERSION
        public async Task<Schema> GetSchemaAsync(ExtractDOMRequest request, UiPath.Semantic.Activities.Models.DOMSettings settings, CancellationToken token)
        {
            _logger.Verbose?.Write($"Starting {nameof(GetSchemaAsync)} operation. Target: {request.Target}");

            // This assigns the logger onto the settings object that was passed in, so the caller's
            // instance is modified.
            settings.Logger = _logger;

            // The target node is checked before any analysis or driver work is started.
            if (request.Target.Node is null)
            {
                throw new ArgumentNullException(nameof(request.Target.Node));
            }
            var analysis = await GetSchemaAnalysisAsync(request, settings, token).ConfigureAwait(false);
            var schema = new Schema(analysis.Elements, analysis.Tree, analysis.TargetElement);
            // Labels are prepared on the finished schema, so this must run after the Schema is
            // constructed from the analysis.
            await PrepareLabelsAsync(schema, request, settings, token).ConfigureAwait(false);
            return schema;
        }
#endif

        private async Task<DOMFrameworkType> TryGetFrameworkAsync(IUiNodeX rootNode)
        {
            try
            {
                return await _jsRunner.GetFrameworkAsync(rootNode).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.Exception(e);
                return DOMFrameworkType.None;//we don't want to stop the indicate process in the case of an error inside js code
            }
        }

        #region Get Elements
        // Another version's members (the same signatures stand in the other parts of this class); they call members this version lacks.
#if DOM_OTHER_VERSION
        private async Task<DOMCVData> GetCVElementsAsync(ExtractDOMRequest request, UiPath.Semantic.Activities.Models.DOMSettings settings, IDOMExtractorFramework domExtractorFramework)
        {
            _logger.Info?.Write("Getting CV data ...");

            // Returns null when screen analysis is disabled or the CV service returns nothing.
            // Callers must handle a null result.
            if (!settings.ComputerVision.ScreenAnalysisEnabled)
            {
                return null;
            }
            var domCVData = await _computerVisionService.GetCVDataAsync(request.Tree, settings.ComputerVision).ConfigureAwait(false);

            if (domCVData is null)
            {
                return null;
            }

            _logger.Info?.Write($"Received CV data: {domCVData.Elements.Count} OCR elements, {domCVData.Controls.Count} CV controls ({domCVData.Controls.Count(f => f.Verified)} verified)");

            // Only verified controls are checked for unexpected types, and that result is used
            // only for logging.
            var verifiedControls = domCVData.Controls.Where(f => f.Verified).ToArray();
            var invalidType = verifiedControls.Where(e => e.CvType is not (CVControlType.Button or CVControlType.RadioButton or CVControlType.CheckBox)).ToArray();
            if (invalidType.Any())
            {
                _logger.Verbose?.Write($"Verified CV elements with invalid type: {JsonConvert.SerializeObject(invalidType, UiPath.Semantic.Activities.Models.DOMSettings.BatchSerializerSettings)}");
            }

            // The geometric hierarchy built from the OCR elements is also returned, so callers do
            // not need to rebuild it.
            var geometric = domCVData.Elements.GetGeometricHierarchy();
            var result = geometric
                .Select(e =>
                {
                    // A text is paired with the first CV control that satisfies any one of three
                    // tests: the text matches the framework's common options, the text equals the
                    // control caption ignoring case, or the two centers are closer than 0.0001
                    // points. Texts with no such control are dropped by the Where below. The
                    // candidates are all controls, not only the verified ones.
                    var child = domCVData.Controls.FirstOrDefault(f => e.Text.IndexOfAny(domExtractorFramework.CommonOptions ?? new List<string>()) >= 0
                        || e.Text.Equals(f.Caption.Text, StringComparison.OrdinalIgnoreCase)
                        || Math.Abs(f.Caption.Center.DistanceInPoints(e.Center)) < 0.0001);
                    return (Parent: e, Child: child);
                })
                .Where(f => f.Child != null)
                .Select(e => new DOMWebElement(e.Parent, e.Child))
                .ToList();

            _logger.Trace?.Write($"Received computer vision control pairs of text and image widget: {JsonConvert.SerializeObject(result, UiPath.Semantic.Activities.Models.DOMSettings.BatchSerializerSettings)}.");

            return new DOMCVData(
                domCVData.Elements,
                domCVData.Controls,
                result,
                geometric)
            {
                PdfImageRectangle = domCVData.PdfImageRectangle
            };
        }
#endif

        private async Task<(IUiNodeX Parent, TopLayerResult Child)[]> GetTopLayerNodesAsync(IUiNodeX rootNode, TopLayerResult[] layers, string sessionId)
        {
            if (rootNode is null)
            {
                throw new ArgumentNullException(nameof(rootNode));
            }
            var pairs = new List<(IUiNodeX, TopLayerResult)>();

            foreach (var layer in layers)
            {
                var parent = await _driverService.FindAsync<IUiNodeX>(layer.Xpath).ConfigureAwait(false);
                // Layers whose XPath no longer resolves are skipped. The result can therefore be
                // shorter than the layers array and is not aligned to it by index.
                if (parent is null)
                {
                    _logger.Warning?.Write($"Missing element for layer: {layer.Xpath}");
                    continue;
                }

                pairs.Add((parent, layer));
            }

            return pairs.ToArray();
        }

        // Another version's members (the same signatures stand in the other parts of this class); they call members this version lacks.
#if DOM_OTHER_VERSION
        private async Task<AnalysisResponse> GetElementsAsync(IUiNodeX rootNode, AnalysisRequest request, CancellationToken token)
        {
            if (rootNode is null)
            {
                throw new ArgumentNullException(nameof(rootNode));
            }

            // The node passed for identify properties is only sent when at least one requested
            // property needs it; otherwise null is passed.
            var isIdentifyRelevant = request.properties.Any(IdentifyAnalysisPropertiesExtensions.IsIdentify);
            var response = await _jsRunner.ExtractDataAsync(rootNode, request, _session, isIdentifyRelevant ? rootNode : null, token).ConfigureAwait(false);

            // Cached elements are refreshed through the driver so their properties match the
            // current page state.
            if (response?.cached is not null)
            {
                await response.cached.RefreshElementProperties(_driverService).ConfigureAwait(false);
            }

            return response;
        }

        private async Task<AnalysisResponse> GetElementsFromTopLayerAsync(IUiNodeX rootNode, AnalysisRequest request, CancellationToken token)
        {
            if (rootNode is null)
            {
                throw new ArgumentNullException(nameof(rootNode));
            }

            // Identify properties are resolved against the element found by the request's target
            // XPath, not against the root node.
            var targetElement = await _driverService.FindAsync<IUiNodeX>(request.targetXpath).ConfigureAwait(false);
            var isIdentifyRelevant = request.properties.Any(IdentifyAnalysisPropertiesExtensions.IsIdentify);
            var response = await _jsRunner.ExtractDataAsync(rootNode, request, _session, isIdentifyRelevant ? targetElement : null, token).ConfigureAwait(false);

            if (response?.cached is not null)
            {
                await response.cached.RefreshElementProperties(_driverService).ConfigureAwait(false);
            }

            return response;
        }
#endif
        #endregion

        private static DOMTree CreateDOMTree(Models.DOMRawUiNodeElement[] elements)
        {
            return DOMTree.From(elements);
        }

        private async Task MergeTextElementsAsync(DOMCache cache, AnalysisRequest request)
        {
            var toCollect = new HashSet<WebElementData>();

            cache.Elements.ForEach(e =>
            {
                if (e.Node is null || e.IsHidden)
                {
                    return;
                }

                // A label used as an anchor keeps its relevant children, such as inputs. Every
                // other child is ignored so that its text is not extracted twice.
                if (e.IsLabelByTag() && e.IsUsedAsAnchor)
                {
                    cache.GetChildren(e, child => !IsRelevantElement(child, request))
                         .ForEach(child => child.Ignore());
                    return;
                }
                if (IsRelevantElement(e, request))
                {
                    return;
                }
                // Text merging applies only to non-relevant containers that have no inner text yet
                // and no hidden text. It also requires that every child can be merged into them.
                if (!string.IsNullOrWhiteSpace(e.InnerText))
                {
                    return;
                }
                if (e.ContainsHiddenText)
                {
                    return;
                }
                var cs = cache.GetChildren(e, _ => true);
                if (cs.Any(child => !CanMergeText(e, child, request)))
                {
                    return;
                }

                // The children are ignored during the scan, but the container's text is filled in
                // later. If the batch read fails to return a node, that container ends up with no
                // text while its children stay ignored.
                cs.ForEach(child => child.Ignore());
                toCollect.Add(e);
            });

            if (!toCollect.Any())
            {
                return;
            }

            // All collected nodes are read in a single batched attribute call instead of one call
            // per element.
            var texts = await _driverService.GetAttributeAsync<string>(
                toCollect.Where(e => e.Node != null).Select(f => f.Node),
                UiPath.UIAutomationNext.Models.UiNodeAttribute.HtmlVisibleInnerText).ConfigureAwait(false);

            toCollect.Where(e => e.Node != null).ForEach(e =>
            {
                // Nodes missing from the returned map keep their previous empty text and their
                // element type.
                if (!texts.TryGetValue(e.Node, out var innerText))
                {
                    return;
                }
                e.InnerText = innerText;
                // A container becomes a Text element only when it is still not relevant after
                // getting its text, and the text passes HasValidText.
                if (!IsRelevantElement(e, request) && e.HasValidText())
                {
                    e.ElementType = UIElementType.Text;
                }
            });
        }

        private void FillDateTimeType(DOMCache cache)
        {
            // The order matters. FillDateTimeTypeByAttributes marks child inputs as Component, and
            // FillDateTimeTypeByChildren relies on those marks to recognise the parent as a Date.
            // Each step skips elements that an earlier step already typed.
            FillNativeInputDateTimeType(cache);
            FillDateTimeTypeByAttributes(cache);
            FillDateTimeTypeByChildren(cache);
        }

        private void FillNativeInputDateTimeType(DOMCache cache)
        {
            foreach (var e in cache.GetInputElements().Where(f => f.IsInputByTag() && f.DateTimeType is DateTimeType.None))
            {
                switch (e.ElementType)
                {
                    case UIElementType.CheckBox:
                    case UIElementType.RadioButton:
                        continue;
                }

                var type = _domDateTimeService.GetNativeInputDateTimeType(e);

                if (type != DateTimeType.None)
                {
                    e.DateTimeType = type;
                }
            }
        }

        private void FillDateTimeTypeByAttributes(DOMCache cache)
        {
            // The checks run from most to least specific: component by attributes, class,
            // aria-controls, then parent class. The first one that gives a result wins.
            foreach (var element in cache.GetInputElements().Where(f => f.DateTimeType is DateTimeType.None))
            {
                switch (element.ElementType)
                {
                    case UIElementType.CheckBox:
                    case UIElementType.RadioButton:
                        continue;
                }

                var componentType = _domDateTimeService.GeComponentTypeByAttributes(element);

                if (componentType != DateTimeComponentType.None)
                {
                    element.DateTimeType = DateTimeType.Component;
                    element.DateTimeComponentType = componentType;
                    _logger.Info?.Write($"FillDateTimeTypeByAttributes[GeComponentTypeByAttributes] ::: Set DateTimeComponentType={componentType} for element={element.ElementExtractionId}");
                    continue;
                }

                var dateTimeType = _domDateTimeService.GetDateTimeTypeByClass(element);

                if (dateTimeType != DateTimeType.None)
                {
                    element.DateTimeType = dateTimeType;
                    _logger.Info?.Write($"FillDateTimeTypeByAttributes[GetDateTimeTypeByClass] ::: Set DateTimeType={dateTimeType} for element={element.ElementExtractionId}");
                    continue;
                }

                dateTimeType = _domDateTimeService.GetDateTimeTypeByAriaControls(cache, element);

                if (dateTimeType != DateTimeType.None)
                {
                    element.DateTimeType = dateTimeType;
                    _logger.Info?.Write($"FillDateTimeTypeByAttributes[GetDateTimeTypeByAriaControls] ::: Set DateTimeType={dateTimeType} for element={element.ElementExtractionId}");
                    continue;
                }

                dateTimeType = _domDateTimeService.GetDateRangeByParentClass(cache, element);

                if (dateTimeType != DateTimeType.None)
                {
                    element.DateTimeType = dateTimeType;
                    _logger.Info?.Write($"FillDateTimeTypeByAttributes[GetDateRangeByParentClass] ::: Set DateTimeType={dateTimeType} for element={element.ElementExtractionId}");
                }
            }
        }

        private void FillDateTimeTypeByChildren(DOMCache cache)
        {
            // all the children are components
            foreach (var e in cache.GetInputElements().Where(f => f.DateTimeType is DateTimeType.None or DateTimeType.Date && f.ElementType is UIElementType.Input))
            {
                switch (e.ElementType)
                {
                    case UIElementType.CheckBox:
                    case UIElementType.RadioButton:
                        continue;
                }

                var validChildren = cache.GetChildren(e, f => f.IsInputElement() || f.IsValidTextElement()).ToArray();
                if (!validChildren.Any(f => f.DateTimeType == DateTimeType.Component && f.DateTimeComponentType == DateTimeComponentType.Day))
                {
                    continue;
                }
                if (!validChildren.Any(f => f.DateTimeType == DateTimeType.Component && f.DateTimeComponentType == DateTimeComponentType.Month))
                {
                    continue;
                }
                if (!validChildren.Any(f => f.DateTimeType == DateTimeType.Component && f.DateTimeComponentType == DateTimeComponentType.Year))
                {
                    continue;
                }
                // Exactly three input children are required, in addition to the day, month and
                // year components above. Text children may be present in any number, because they
                // are only used for the format.
                if (validChildren.Count(f => f.IsInputElement()) != 3)
                {
                    continue;
                }

                e.DateTimeType = DateTimeType.Date;
                e.DateTimeComponentType = DateTimeComponentType.None;
                e.DateFormat = _domDateTimeService.GetDateFormatFromChildren(validChildren);
            }
        }

        private async Task FillElementByFramework(DOMCache cache, IDOMExtractorFramework frameworkHandler, CancellationToken token)
        {
            //if there is no handler for the page's framework, then return
            if (frameworkHandler is null)
                return;

            try
            {
                await frameworkHandler.UpdateElementsAsync(cache, token).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.Exception(e);
            }
        }

        private void CollectDateTimeElements(DOMTree tree)
        {
            foreach (var node in tree.GetNodes().Where(f => f.Element.IsInput() && f.Element.DateTimeInfo?.FormatInfo == null))
            {
                switch (node.Element.ElementType)
                {
                    case UIElementType.CheckBox:
                    case UIElementType.RadioButton:
                        continue;
                }

                // Component detection is tried only for nodes with no date/time type yet. Nodes
                // that already have a type go straight to the label-based date check.
                if (node.Element.DateTimeInfo?.Type is null or DateTimeType.None)
                {
                    // Once a component element is collected, this node is done and the scan moves
                    // on to the next node in the tree.
                    if (TryCollectDateTimeComponentElement(node)) { continue; }
                }

                TryCollectDateTimeDateElement(node);
            }
        }

        private bool TryCollectDateTimeDateElement(DOMTreeNode node)
        {
            // The text anchor is tried before the anchor's text. The first one that yields a
            // format is used.
            var dateFormat = _domDateTimeService.GetDateFormatFromLabel(node.Element.TextAnchor);
            dateFormat ??= _domDateTimeService.GetDateFormatFromLabel(node.Element.Anchor?.Text);

            if (dateFormat == null)
            {
                return false;
            }

            node.Element.DOMElement.DateTimeType = DateTimeType.Date;
            // dateFormat is non-null here because of the check above.
            node.Element.DOMElement.DateFormat = dateFormat?.Format;
            node.Element.DateTimeInfo = new DateTimeInfo(DateTimeType.Date, default, dateFormat, null, null);

            return true;
        }

        private bool TryCollectDateTimeComponentElement(DOMTreeNode node)
        {
            // The component type is taken from the first source that yields one, checked in this
            // order: the current value, the text anchor, then the anchor's text.
            var dateTimeComponentType = _domDateTimeService.GetComponentTypeByValue(node.Element.Value);
            dateTimeComponentType = dateTimeComponentType == DateTimeComponentType.None
                ? _domDateTimeService.GetComponentTypeByValue(node.Element.TextAnchor)
                : dateTimeComponentType;
            dateTimeComponentType = dateTimeComponentType == DateTimeComponentType.None
                ? _domDateTimeService.GetComponentTypeByValue(node.Element.Anchor?.Text)
                : dateTimeComponentType;

            if (dateTimeComponentType == DateTimeComponentType.None)
                return false;

            node.Element.DOMElement.DateTimeType = DateTimeType.Component;
            node.Element.DOMElement.DateTimeComponentType = dateTimeComponentType;

            // The format is looked up after DateTimeType and DateTimeComponentType are set,
            // because it is computed from the DOM element.
            var dateFormat = _domDateTimeService.GetDateFormat(node.Element.DOMElement, node.Element.WebContextData);
            node.Element.DOMElement.DateFormat = dateFormat?.Format;
            node.Element.DateTimeInfo = new DateTimeInfo(DateTimeType.Component, dateTimeComponentType, dateFormat, null, null);

            return true;
        }

        private static void CollectAutoAnchorFromValue(DOMTree tree)
        {
            foreach (var node in tree.GetNodes().Select(f => f.Element))
            {
                // Nodes that already have a key are left alone. Value anchors are only added where
                // no other label was found.
                if (!String.IsNullOrWhiteSpace(GetKey(node)))
                    continue;
                if (node.ElementType != UIElementType.Select)
                    continue;
                if (String.IsNullOrWhiteSpace(node.Value))
                    continue;
                // For native selects with options, the anchor is always the first option, even
                // when the current value differs from it.
                if (node.DOMElement.IsNativeInputByTag() && !String.IsNullOrWhiteSpace(node.DOMElement.OptionsAsString))
                {
                    var firstOption = node.DOMElement.GetOptions().FirstOrDefault();

                    if (firstOption == null)
                        continue;

                    // A native select whose current value equals its first option is treated as
                    // showing a placeholder. The value is cleared, and the first option becomes
                    // the anchor. For example, value "Choose…" with options ["Choose…", "A"] gives
                    // a null Value and the anchor "Choose…".
                    if (node.Value == firstOption)
                        node.Value = null;

                    node.DOMElement.AutoAnchor = new DOMAutoAnchor()
                    {
                        AnchorType = DOMAutoAnchorType.Value,
                        Text = firstOption
                    };
                    continue;
                }
                node.DOMElement.AutoAnchor = new DOMAutoAnchor()
                {
                    AnchorType = DOMAutoAnchorType.Value,
                    Text = node.Value
                };
            }
        }
    }
}
