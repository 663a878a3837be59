/*
 * Holds a flat array of extracted web elements and builds lookup indexes over it on first use: by
 * extraction id, parent extraction id, "for" attribute, id attribute, and label elements. Upward
 * navigation follows parent ids through ElementsByExtractionId, and downward navigation follows
 * the child lists in ElementsByParentExtractionId. GetElementDefinition turns an element's subtree
 * into an ElementStructure tree, collects its DOM-sourced inputs and classifies how they are
 * labelled. AddElementDefinition keeps a list free of duplicates, as judged by
 * ElementDefinition.Equals. Elements must be set before the first lookup, because each index is
 * built from it once and kept.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using UiPath.Semantic.Activities.Extensions;
using UiPath.UIAutomationNext.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Js;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Services
{
    internal class DOMCache
    {
        /// <summary>
        /// Stays null until the first AddElementDefinition call, so ElementDefinitions yields null
        /// rather than an empty sequence before then.
        /// </summary>
        private List<ElementDefinition> _elementDefinitions;
        private List<WebElementData> _labelsByTag;
        private Dictionary<string, WebElementData> _elementsByExtractionId;
        private Dictionary<string, List<WebElementData>> _elementsByParentExtractionId;
        private Dictionary<string, List<WebElementData>> _elementsByForAttribute;
        private Dictionary<string, List<WebElementData>> _elementsByIdAttribute;
        /// <summary>
        /// Cached grouping of _elementDefinitions; AddElementDefinition sets it back to null so
        /// that the next read regroups.
        /// </summary>
        private Dictionary<Size, List<ElementDefinition>> _elementDefinitionsBySize;

        public string SessionId { get; set; }
        public DOMCVData CVData { get; set; }
        public WebElementData[] Elements { get; set; }
        public IEnumerable<ElementDefinition> ElementDefinitions => _elementDefinitions;

        public Dictionary<Size, List<ElementDefinition>> ElementDefinitionsBySize
        {
            get
            {
                // Null while no definition has been added. Definitions whose root regions have
                // equal sizes share one list, in the order they were added.
                return _elementDefinitionsBySize ?? (_elementDefinitionsBySize =
                    _elementDefinitions?.GroupBy(ed => ed.Root.Element.AbsoluteRegion.Size)
                        .ToDictionary(g => g.Key, g => g.ToList()));
            }
        }

        /// <summary>
        /// ToDictionary throws if two elements share an ElementExtractionId or if Elements is null.
        /// </summary>
        public Dictionary<string, WebElementData> ElementsByExtractionId => _elementsByExtractionId ?? (_elementsByExtractionId = Elements.ToDictionary(e => e.ElementExtractionId));

        /// <summary>
        /// Elements without a parent id get no entry here, and each list keeps the order of
        /// Elements. GetChildren and GetElementStructure both read their children from this index.
        /// </summary>
        public Dictionary<string, List<WebElementData>> ElementsByParentExtractionId => _elementsByParentExtractionId ?? (_elementsByParentExtractionId = Elements.Where(e => !e.ParentElementExtractionId.IsNullOrEmpty()).GroupBy(e => e.ParentElementExtractionId).ToDictionary(e => e.Key, e => e.ToList()));

        public Dictionary<string, List<WebElementData>> ElementsByForAttribute => _elementsByForAttribute ?? (_elementsByForAttribute = Elements.Where(e => !e.For.IsNullOrEmpty()).GroupBy(e => e.For).ToDictionary(e => e.Key, e => e.ToList()));

        /// <summary>
        /// Several elements may carry the same id, so each value is a list; TryGetElementById takes
        /// the first one.
        /// </summary>
        public Dictionary<string, List<WebElementData>> ElementsByIdAttribute => _elementsByIdAttribute ?? (_elementsByIdAttribute = Elements.Where(e => !e.Id.IsNullOrEmpty()).GroupBy(e => e.Id).ToDictionary(e => e.Key, e => e.ToList()));

        public List<WebElementData> LabelsByTag => _labelsByTag ?? (_labelsByTag = Elements.Where(e => e.IsLabelByTag()).ToList());

        public IEnumerable<WebElementData> GetElementsInferredByCV() => Elements.Where(e => e.ElementTypeSource == ElementTypeSource.CV);

        public IEnumerable<WebElementData> GetInputElements() => Elements.Where(e => e.ElementType.IsInputElement());

        public bool TryGetElementById(string id, out WebElementData element)
        {
            // A null id becomes an empty string. Empty ids are left out of the index, so the
            // lookup fails and element ends up null.
            ElementsByIdAttribute.TryGetValue(id ?? string.Empty, out var elements);

            element = elements?.FirstOrDefault();

            return element != null;
        }

        public void AddToElementDefinitions(WebElementData root, UIElementType elementType)
        {
            var definition = GetElementDefinition(root, elementType);

            AddElementDefinition(definition);
        }

        public bool AddElementDefinition(ElementDefinition ed)
        {
            if (_elementDefinitions == null)
            {
                _elementDefinitions = new List<ElementDefinition>();
            }

            // Uses the Equals(ElementDefinition) overload, which compares structure, so this check
            // is a linear scan that calls it once per stored definition. On a match nothing is
            // added and the method returns false.
            if (_elementDefinitions.Any(e1 => e1.Equals(ed)) == false)
            {
                _elementDefinitions.Add(ed);

                _elementDefinitionsBySize = null;

                return true;
            }

            return false;
        }

        public bool TryGetParent(WebElementData element, out WebElementData parent)
        {
            parent = null;

            // Returns false at the top of the tree, or when the parent id names an element missing
            // from Elements.
            return element.ParentElementExtractionId != null
                && ElementsByExtractionId.TryGetValue(element.ParentElementExtractionId, out parent)
                && parent != null;
        }

        public bool TryGetParent(WebElementData element, Func<WebElementData, bool> filter, out WebElementData parent)
        {
            parent = FindParent(element, filter);

            return parent != null;
        }

        /// <summary>
        /// Walks upward from the immediate parent and tests filter before breakCondition, so an
        /// ancestor that matches both is returned. Example: for span→form→body, with filter "is
        /// form" and break "is body", the result is form; with filter "is table", the walk stops at
        /// body and returns null.
        /// </summary>
        public WebElementData FindParent(WebElementData element, Func<WebElementData, bool> filter, Func<WebElementData, bool> breakCondition = null)
        {
            while (TryGetParent(element, out var p))
            {
                if (filter(p))
                {
                    return p;
                }

                if (breakCondition != null && breakCondition(p))
                {
                    return null;
                }

                element = p;
            }

            return null;
        }

        public IEnumerable<WebElementData> GetAncestors(WebElementData start, Func<WebElementData, bool> filter = null)
        {
            // The filter is applied lazily, since nothing runs until the sequence is enumerated.
            filter = filter ?? NoFilter;

            if (start == null)
            {
                yield break;
            }

            // start is reused as the cursor. Ancestors come nearest first, the start element
            // itself is excluded, and the loop ends at the first element with no resolvable
            // parent.
            while (TryGetParent(start, out start) && start != null)
            {
                if (filter(start))
                {
                    yield return start;
                }
            }
        }

        /// <summary>
        /// At each level, all direct children that pass filter are yielded first, then the
        /// descendants of each child that passes recursiveFilter. Example: root has children A and
        /// B, and A has A1; with the defaults the order is A, B, A1.
        /// </summary>
        public IEnumerable<WebElementData> GetChildren(WebElementData root, Func<WebElementData, bool> filter = null, Func<WebElementData, bool> recursiveFilter = null)
        {
            filter = filter ?? NoFilter;

            recursiveFilter = recursiveFilter ?? NoFilter;

            if (ElementsByParentExtractionId.TryGetValue(root.ElementExtractionId, out var children))
            {
                foreach (var child in children.Where(filter))
                {
                    yield return child;
                }

                foreach (var child in children.Where(recursiveFilter))
                {
                    // The nested call is given both filters, so recursiveFilter limits the descent
                    // at every level.
                    foreach (var gChild in GetChildren(child, filter, recursiveFilter))
                    {
                        yield return gChild;
                    }
                }
            }
        }

        public ElementDefinition GetElementDefinition(WebElementData root) => GetElementDefinition(root, root.ElementType);

        /// <summary>
        /// elementType may differ from root.ElementType, which lets a caller file a subtree under
        /// another type.
        /// </summary>
        public ElementDefinition GetElementDefinition(WebElementData root, UIElementType elementType)
        {
            var definition = new ElementDefinition
            {
                ElementType = elementType,
                Root = GetElementStructure(root, this),
            };

            // InputElements has to be filled before GetDefinitionStructure runs, since that method
            // reads it.
            definition.InputElements = GetInputElements(definition.Root).ToArray();
            definition.Structure = GetDefinitionStructure(definition);

            return definition;
        }

        /// <summary>
        /// How the definition's inputs are labelled: by a label element in the subtree, by their
        /// own placeholder, or both (Any). None when it holds no input or neither labels them.
        /// </summary>
        private static DefinitionStructure GetDefinitionStructure(ElementDefinition definition)
        {
            if (definition.InputElements.IsNullOrEmpty())
            {
                return DefinitionStructure.None;
            }

            // The label search covers the whole subtree, root included, while the placeholder
            // check looks only at the inputs.
            var hasLabel = GetStructureElements(definition.Root).Any(e => e.IsLabelByTag());
            var hasPlaceholder = definition.InputElements.Any(e => !string.IsNullOrWhiteSpace(e.Placeholder));

            return (hasLabel, hasPlaceholder) switch
            {
                (true, true) => DefinitionStructure.Any,
                (true, false) => DefinitionStructure.LabelInput,
                (false, true) => DefinitionStructure.InputWithPlaceholder,
                _ => DefinitionStructure.None
            };
        }

        /// <summary>
        /// Flattens the tree in pre-order: the node first, then each child's subtree.
        /// </summary>
        private static IEnumerable<WebElementData> GetStructureElements(ElementStructure structure) =>
            new[] { structure.Element }.Concat(structure.Children?.SelectMany(GetStructureElements) ?? Enumerable.Empty<WebElementData>());

        private static ElementStructure GetElementStructure(WebElementData root, DOMCache cache)
        {
            var structure = new ElementStructure()
            {
                Element = root
            };

            // Children come from the parent index, so the whole subtree below root is copied into
            // the structure.
            if (cache.ElementsByParentExtractionId.TryGetValue(root.ElementExtractionId, out var children))
            {
                structure.Children = children.Select(ch => GetElementStructure(ch, cache)).ToList();
            }

            return structure;
        }

        private static IEnumerable<WebElementData> GetInputElements(ElementStructure structure)
        {
            // Inputs whose type was inferred by CV are skipped. The pre-order yield order matters,
            // because EqualsByInputElement compares the inputs by position.
            if (structure.Element.ElementTypeSource == ElementTypeSource.DOM && structure.Element.IsInputElement())
            {
                yield return structure.Element;
            }

            if (structure.Children == null)
            {
                yield break;
            }

            foreach (var child in structure.Children.SelectMany(GetInputElements))
            {
                yield return child;
            }
        }

        private static bool NoFilter(WebElementData data) => true;
    }

    internal class ElementDefinition
    {
        public UIElementType ElementType { get; set; }
        public ElementStructure Root { get; set; }
        public WebElementData[] InputElements { get; set; }
        public DefinitionStructure Structure { get; set; }

        public override string ToString() => $"Type={ElementType}, Root={Root}";

        /// <summary>
        /// The types and root elements must match. For input types, matching input lists are
        /// enough; otherwise, or when the inputs differ, the full trees are compared.
        /// </summary>
        public bool Equals(ElementDefinition d2)
        {
            if (ElementType != d2.ElementType || Root.Element.EqualsForElementStructure(d2.Root.Element) == false)
            {
                return false;
            }

            if (ElementType.IsInputElement() && EqualsByInputElement(this, d2))
            {
                return true;
            }

            return EqualsByDOMStructure(Root, d2.Root);
        }

        private static bool EqualsByDOMStructure(ElementStructure s1, ElementStructure s2)
        {
            if (s1.Element.EqualsForElementStructure(s2.Element) == false)
            {
                return false;
            }

            // A null Children list and an empty one count as different. null?.Count is null while
            // the empty list's Count is 0, so the comparison returns false.
            if (s1.Children?.Count != s2.Children?.Count)
            {
                return false;
            }

            if (s1.Children != null)
            {
                // The counts are equal at this point, so indexing s2.Children stays within range.
                return s1.Children.AllWithIndex((ch, idx) => EqualsByDOMStructure(ch, s2.Children[idx]));
            }
            else
            {
                return true;
            }
        }

        private static bool EqualsByInputElement(ElementDefinition d1, ElementDefinition d2)
        {
            if (d1.InputElements?.Length != d2.InputElements?.Length)
            {
                return false;
            }

            // When both definitions have no inputs, this returns false, which makes Equals fall
            // back to comparing the DOM structure.
            if (d1.InputElements.IsNullOrEmpty())
            {
                return false;
            }

            return d1.InputElements.AllWithIndex((i1, idx) =>
            {
                var i2 = d2.InputElements[idx];

                // Inputs are paired by position, and only tag, type and ARIA role are compared, so
                // differing labels or placeholders still count as equal.
                return i1.Tag == i2.Tag && i1.Type == i2.Type && i1.AriaRole == i2.AriaRole;
            });
        }
    }

    /// <summary>
    /// How a definition's inputs are labelled. Unknown for a definition whose structure was not
    /// worked out (one recovered from a cache written without it).
    /// </summary>
    internal enum DefinitionStructure
    {
        /// <summary>
        /// Unknown is the enum's default value; GetDefinitionStructure never returns it.
        /// </summary>
        Unknown,
        None,
        InputWithPlaceholder,
        LabelInput,
        Any
    }

    internal class ElementStructure
    {
        public WebElementData Element { get; set; }
        public List<ElementStructure> Children { get; set; }

        /// <summary>
        /// Used by ElementDefinition.ToString to describe the root; it reports only the child
        /// count, not the children themselves.
        /// </summary>
        public override string ToString() => $"Size={Element.AbsoluteRegion.Size}, Tag={Element.Tag}, Type={Element.Type}, Class={Element.Class}, Children={Children?.Count ?? 0}";
    }
}
