/*
 * Extends the SAP base extraction for Fiori pages. For the duration of UpdateElementsAsync it
 * keeps the label and matching attribute values from the match data, so GetTargetNodeForLabel can
 * redirect a label's target to the nearest ancestor whose element type is one of those values.
 * After the base post-processing it fills blank placeholders on input elements from the UI5 label
 * attribute, then copies titles into text elements with empty inner text. Table extraction is
 * passed to SAPFioriTableExtraction, one Table element at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Frameworks.SAP.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Models;

namespace UiPath.Semantic.Activities.Frameworks.SAP.Services
{
    internal class SAPFioriExtractor : SAPBaseExtractor
    {
        private readonly SAPFioriTableExtraction _fioriTableExtractor;
        /// <summary>
        /// Set only while UpdateElementsAsync runs and null otherwise. When it is null, no element
        /// type counts as known, so label targets stay as their raw for id.
        /// </summary>
        private IReadOnlyList<string> _allKnownTypeValues;

        public SAPFioriExtractor(IDriverService driverService, ITaggedLoggerFactory loggerFactory) : base(driverService, loggerFactory)
        {
            this._fioriTableExtractor = new SAPFioriTableExtraction(this.DriverService);
        }

        public override async Task UpdateElementsAsync(DOMCache cache,
            WebElementData[] elements,
            SapMatchData matchData,
            CancellationToken token)
        {
            _allKnownTypeValues = GetAllKnownTypeValues(matchData);

            try
            {
                await base.UpdateElementsAsync(cache, elements, matchData, token);
            }
            finally
            {
                // Cleared in finally so one call's match values never carry into later calls, even
                // when the base update throws.
                _allKnownTypeValues = null;
            }
        }

        public override async Task ExtractTablesAsync(DOMCache cache,
            WebElementData[] elements,
            bool isSource,
            SapMatchData matchData,
            CancellationToken token)
        {
            // Tables are extracted one after another, each awaited before the next starts.
            var tables = elements.Where(e => e.ElementType == UIElementType.Table).ToList();

            foreach (var table in tables)
            {
                await _fioriTableExtractor.ExtractTables(cache, matchData, table, token);
            }
        }

        protected override async Task PostProcessElementUpdate(DOMCache cache,
            WebElementData[] elements,
            CancellationToken token)
        {
            await base.PostProcessElementUpdate(cache, elements, token);

            // Runs after base post-processing and is awaited before titles are propagated.
            await this.SetPlaceholderOnInputElementsAsync(cache);
            this.PropagateTitleOnTextElements(cache);
        }

        /// <summary>
        /// Keeps the label's for id when the element with that id already has a known type.
        /// Otherwise it returns the Id of the nearest ancestor that TryGetParent finds with a known
        /// type. A blank for id, a null type map, no element with that id, or no matching ancestor
        /// all fall back to the raw for id. Example: if the element with id in1 has an unknown type
        /// and its parent field1 has a type listed in the match data, the result is field1.
        /// </summary>
        protected override string GetTargetNodeForLabel(DOMCache cache,
            WebElementData element,
            IReadOnlyDictionary<string, string> elementTypes)
        {
            var targetId = element?.For;

            if (string.IsNullOrWhiteSpace(targetId))
            {
                return targetId;
            }

            if (elementTypes is null)
            {
                return targetId;
            }

            if (!cache.ElementsByIdAttribute.TryGetValue(targetId, out var elementsWithId))
            {
                return targetId;
            }

            // Only the first element registered under the id is examined.
            var firstElement = elementsWithId?.FirstOrDefault();

            if (firstElement is null)
            {
                return targetId;
            }

            if (elementTypes.TryGetValue(firstElement.ElementExtractionId, out var targetType) && _allKnownTypeValues?.Contains(targetType) == true)
            {
                return targetId;
            }

            var computedTarget = cache.TryGetParent(firstElement, (tentativeParent) =>
            {
                return elementTypes.TryGetValue(tentativeParent.ElementExtractionId, out var parentType)
                       && _allKnownTypeValues?.Contains(parentType) == true;
            }, out var parent);

            if (computedTarget != true)
            {
                return targetId;
            }

            return parent.Id;
        }

        private IReadOnlyList<string> GetAllKnownTypeValues(SapMatchData matchData)
        {
            if (matchData is null)
            {
                return null;
            }

            // Label values come first, then each matching attribute's values in order. Duplicates
            // are kept.
            var matchingAttributesFlattened = matchData.LabelAttributeValues.Concat(matchData.MatchingAttributes.SelectMany(ma => ma.Values));

            return matchingAttributesFlattened.AsReadOnlyList();
        }

        private void PropagateTitleOnTextElements(DOMCache cache)
        {
            // Selects Text elements that are not labels by tag and have blank inner text but a
            // non-blank title.
            var elementsWithoutInnerText = cache.Elements
                .Where(e =>
                    e.ElementType is UIElementType.Text
                    && !e.IsLabelByTag()
                    && string.IsNullOrWhiteSpace(e.InnerText))
                .Where(e => !string.IsNullOrWhiteSpace(e.Title))
                .ToList();

            foreach (var element in elementsWithoutInnerText)
            {
                // Elements with a label-by-tag ancestor keep their empty inner text.
                var isParentLabel = cache.TryGetParent(element, parent => parent.IsLabelByTag(), out _);

                if (!isParentLabel)
                {
                    element.InnerText = element.Title;
                }
            }
        }

        private async Task SetPlaceholderOnInputElementsAsync(DOMCache cache)
        {
            var elementsWithoutForLink = cache.Elements
                .Where(e => e.Node != null)
                .Where(e => string.IsNullOrWhiteSpace(e.Placeholder))
                .Where(e => e.IsInputElement())
                .ToList();

            // One batched driver call covers all selected nodes. Elements missing from the result
            // keep their blank placeholder.
            var attributeValues = await DriverService.GetAttributeAsync<string>(
                elementsWithoutForLink.Select(e => e.Node),
                UiNodeAttribute.Ui5Label);

            elementsWithoutForLink.ForEach(e =>
            {
                if (attributeValues.TryGetValue(e.Node, out var value))
                {
                    e.Placeholder = value;
                }
            });
        }

        /// <summary>
        /// Returns the first non-blank InputValue among the element's input children. The Aggregate
        /// keeps the first non-blank value it meets and ignores later ones. With a null element or
        /// no such value, it uses the default value provider.
        /// </summary>
        private object ValueExtractor(DOMCache cache, WebElementData element)
        {
            if (element is not null)
            {
                var inputElementValue = cache.GetChildren(element, child => child.ElementType.IsInputElement())
                    .Aggregate<WebElementData, string>(null,
                        (value, child) => string.IsNullOrWhiteSpace(value) ? child?.InputValue : value);

                if (!string.IsNullOrWhiteSpace(inputElementValue))
                {
                    return inputElementValue;
                }
            }

            return HTMLTableExtractor.DefaultValueProvider(element);
        }
    }
}
