/*
 * Climbs a DOM tree from given nodes to an ancestor that meets a condition, judging each ancestor
 * by its flattened non-container descendants. TryFindCommonParent looks for the nearest ancestor
 * that holds every given node. TryFindParent looks for the nearest ancestor a filter accepts, as
 * long as no input beyond those under the start node comes in.
 */
using System;
using System.Linq;
using UiPath.Semantic.Activities.Services;

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class DOMTreeNodeExtensions
    {
        /// <summary>
        /// The climb starts at the first node's parent, so one node never yields itself. If no
        /// ancestor below the root holds all the nodes, the root is returned and the result is
        /// still true. Example: A sits under P, and P and B sit under R; P's flat children miss B,
        /// so R is returned.
        /// </summary>
        public static bool TryFindCommonParent(this DOMTreeNode[] nodes, out DOMTreeNode parent)
        {
            parent = null;
            var firstNode = nodes.FirstOrDefault();
            if (firstNode == null)
            {
                return false;
            }

            parent = firstNode.GetParent();
            while (!parent.IsRoot)
            {
                var allChildren = parent.GetFlatNonContainerChildren();
                if (nodes.All(f => allChildren.Contains(f)))
                {
                    break;
                }

                parent = parent.GetParent();
            }

            return parent != null;
        }

        public static bool TryFindParent(this DOMTreeNode element, Func<DOMTreeNode, bool> filter, out DOMTreeNode parent)
        {
            parent = null;
            if (element == null)
            {
                return false;
            }

            // A null filter accepts the start node itself.
            if (filter == null || filter(element))
            {
                parent = element;
                return true;
            }

            // These are the inputs already under the start node. An ancestor that brings in any
            // other input ends the search with false, so the result never spans a second input.
            var initialInputElements = new System.Collections.Generic.HashSet<DOMTreeNode>(element.GetFlatNonContainerChildren().Where(f => f.Element.IsInput()));
            for (var node = element.GetParent(); node is { IsRoot: false }; node = node.GetParent())
            {
                if (node.GetFlatNonContainerChildren().Where(f => f.Element.IsInput()).Any(f => !initialInputElements.Contains(f)))
                {
                    break;
                }

                if (filter(node))
                {
                    parent = node;
                    return true;
                }
            }

            return false;
        }
    }
}
