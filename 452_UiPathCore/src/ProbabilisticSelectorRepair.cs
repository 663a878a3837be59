/*
 * Fits a list of selector tags onto a chain of UI elements and rewrites the tags so they match
 * those elements. The last tag goes to the last node. When the chain starts with a null top-level
 * marker, the first tag goes to the second node. The tags in between are spread over the inner
 * nodes by TagToNodeCorrespondenceBuilder. Each assigned tag's attribute values are then replaced
 * by the common pattern the matcher finds against the element's actual values, and the idx
 * attributes are recomputed.
 */
namespace UiPath.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class ProbabilisticSelectorRepair : ISelectorRepair
    {
        public HierarchyElement[] RepairSelector(UiElement from, UiElement to, IList<SelectorTag> tags)
        {
            return RepairSelector(HierarchyElement.CreateHierarchy(from, to), tags);
        }

        public HierarchyElement[] RepairSelector(IList<UiElement> nodes, IList<SelectorTag> tags)
        {
            return RepairSelector(nodes.Select(n => new HierarchyElement() { Element = n }).ToArray(), tags);
        }

        public HierarchyElement[] RepairSelector(HierarchyElement[] nodes, IList<SelectorTag> tags)
        {
            var exception = this.RepairSelectorImpl(nodes, tags);
            if (exception != null)
            {
                throw exception;
            }

            // The nodes array is filled in place: tags are attached to its entries, and the tag
            // objects themselves are edited.
            return nodes;
        }

        public bool TryRepairSelector(UiElement from, UiElement to, IList<SelectorTag> tags, out HierarchyElement[] hierarchy)
        {
            return HierarchyElement.TryCreateHierarchy(from, to, out hierarchy) && TryRepairSelector(hierarchy, tags);
        }

        public bool TryRepairSelector(IList<UiElement> nodes, IList<SelectorTag> tags, out HierarchyElement[] hierarchy)
        {
            hierarchy = nodes.Select(n => new HierarchyElement() { Element = n }).ToArray();
            return TryRepairSelector(hierarchy, tags);
        }

        public bool TryRepairSelector(HierarchyElement[] nodes, IList<SelectorTag> tags)
        {
            return this.RepairSelectorImpl(nodes, tags) == null;
        }

        internal Exception RepairSelectorImpl(HierarchyElement[] nodes, IList<SelectorTag> tags)
        {
            if (nodes.Length == 0 || tags.Count == 0)
            {
                return new Exception("Not enough tags or nodes");
            }
            // There must be strictly more nodes than tags; for example, 3 tags need at least 4
            // nodes.
            if (tags.Count >= nodes.Length)
            {
                return new Exception("Too few nodes to match to tags");
            }

            foreach (var tag in tags)
            {
                // idx is stripped up front because FixIdxImpl sets it again at the end from live
                // search results.
                tag.RemoveAttribute("idx");
            }

            nodes[nodes.Length - 1].Tag = tags[tags.Count - 1];
            bool isTls = nodes[0].Element == null; // is top level selector -> first element is null
            if (isTls)
            {
                nodes[1].Tag = tags[0];
                if (tags.Count == 1 && nodes.Length != 2)
                {
                    return new Exception("Single tag can't belong to multiple nodes in hierarchy");
                }
            }
            int sectionForBetween = isTls ? 1 : 0;
            if (tags.Count > sectionForBetween + 1)
            {
                // Example for a top-level chain of 6 nodes and 4 tags: tags 1 and 2 go to the
                // builder together with nodes 2, 3 and 4. Node 0 is the null marker, node 1 holds
                // tag 0 and node 5 holds tag 3. Without the marker, node 0 is still left out of
                // the node slice.
                IList<SelectorTag> tgs = Enumerable.Range(sectionForBetween, tags.Count - sectionForBetween - 1).Select(i => tags[i]).ToList();
                IList<HierarchyElement> nds = Enumerable.Range(sectionForBetween + 1, nodes.Length - sectionForBetween - 2).Select(i => nodes[i]).ToList();
                var exception = new TagToNodeCorrespondenceBuilder().BuildCorespondenceImplementation(nds, tgs);
                if (exception != null)
                {
                    return exception;
                }
            }

            var matcher = new SemanticallyAwareAttributeMatcher(new PrefixAndSufixMatcher());

            foreach (var node in nodes)
            {
                if (node.Tag != null)
                {
                    node.Tag.RemoveAttribute("idx");
                    foreach (var attribute in node.Tag.GetAttributes())
                    {
                        // A common value of "*" drops the attribute; any other result replaces its
                        // value. GetAttributes returns a separate array, so removing an attribute
                        // doesn't disturb this loop.
                        var result = matcher.Match(attribute.GetName(), attribute.GetValue().ToString(), node.Element.Get(attribute.GetName(), false).ToString());
                        if (result.CommonValue == "*")
                        {
                            node.Tag.RemoveAttribute(attribute.GetName());
                        }
                        else
                        {
                            attribute.SetValue(result.CommonValue);
                        }
                    }
                }
            }

            return HierarchyElement.FixIdxImpl(nodes);
        }
    }
}
