/*
 * Holds the request and response types for the DOM extractor's analysis step, plus a check that
 * flags ad iframes. An AnalysisRequest carries the framework handler, config, a pending CV task,
 * feature flags and a recovery cache. An AnalysisResponse holds extracted elements and
 * definitions, and MergeWith joins partial results without repeating definitions. IsAdsElement
 * reads the iframe id patterns from the config's Ads section.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.Shared.Anchor2;
using UiPath.Shared.Text;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Models.CV;
using UiPath.UIAutomationNext.Utilities;

namespace UiPath.Semantic.Activities.Services;
internal partial class DOMExtractorService : IDOMExtractorService
{
    /// <summary>
    /// Returns true only when the config has an Ads section and the element is an iframe by tag
    /// with a non-empty id that wildcard-matches any IFrameIds pattern. A null IFrameIds list gives
    /// false.
    /// </summary>
    static bool IsAdsElement(AnalysisRequest request, WebElementData e)
    {
        if (request.ExtractorConfig?.Ads is null)
            return false;

        var adsIdMatches = request.ExtractorConfig.Ads?.IFrameIds;

        if (e.IsIFrameByTag() && !e.Id.IsNullOrEmpty() && adsIdMatches is not null && adsIdMatches.Any(i => TextMatcher.IsWildcardMatch(i, e.Id)))
            return true;

        return false;
    }
    private record AnalysisRequest
    {
        public DOMFrameworkType FrameworkType { get; init; }
        public IDOMExtractorFramework FrameworkHandler { get; init; }
        public DOMExtractorConfig ExtractorConfig { get; init; }
        public Task<DOMCVData> CVTask { get; init; }
        public bool IsInIFrame { get; init; }
        public int RootElementId { get; init; }
        public string SessionId { get; init; }
        public Action<string> ProgressAction { get; init; }
        public bool EnableAutoAnchors { get; init; }
        public bool EnableDomRelationsAnchors { get; init; }
        public bool EnableCVElementDetection { get; init; }
        public bool EnableTopLayerDetection { get; init; }
        public bool EnableFullExtraction { get; init; }
        public bool ExtractCVTables { get; init; }
        public bool ExtractFrameworkTables { get; init; }
        public DOMRecoveryCache RecoveryCache { get; init; }
        public string[] WebAttributes { get; init; }
    }
    private class AnalysisResponse
    {
        /// <summary>
        /// The backing fields start empty and the init setters turn null into an empty array, so
        /// Elements and ElementDefinitions are never null. MergeWith relies on this when it
        /// concatenates them.
        /// </summary>
        private readonly DOMRawUiNodeElement[] _elements = Array.Empty<DOMRawUiNodeElement>();
        private readonly ElementDefinition[] _elementDefinitions = Array.Empty<ElementDefinition>();
        public DOMRawUiNodeElement[] Elements { get => _elements; init => _elements = value ?? Array.Empty<DOMRawUiNodeElement>(); }
        public ElementDefinition[] ElementDefinitions { get => _elementDefinitions; init => _elementDefinitions = value ?? Array.Empty<ElementDefinition>(); }
        public DOMCVData CVData { get; set; }

        public AnalysisResponse MergeWith(AnalysisResponse response)
        {
            if (response == null)
                return this;

            // A definition from the other response is added only if no existing one Equals it.
            // Duplicates inside the other response are still kept, because each is checked only
            // against this instance's array. Elements are concatenated in full with this
            // instance's first, and CVData keeps this instance's value unless it is null.
            var missingElemenDefinitions = response.ElementDefinitions.Where(re => !ElementDefinitions.Any(e => e.Equals(re)));
            return new AnalysisResponse()
            {
                Elements = Elements.Concat(response.Elements).ToArray(),
                ElementDefinitions = ElementDefinitions.Concat(missingElemenDefinitions).ToArray(),
                CVData = CVData ?? response.CVData
            };
        }
    }
}
