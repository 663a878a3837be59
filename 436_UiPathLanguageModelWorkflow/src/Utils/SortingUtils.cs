/*
 * Orders a directed graph's nodes by a depth-first pre-order walk from an origin, following each
 * node's edges in list order. Nodes already listed are skipped, so cycles end the walk, and nodes
 * not reachable from the origin are left out.
 */
using System.Collections.Generic;

namespace UiPath.LanguageModel.Workflow.Utils;

internal static class SortingUtils
{
    public static List<T> SortInPreOrder<T>(Dictionary<T, List<T>> edgesList, T origin)
    {
        var sortedNodes = new List<T>();
        InPreOrder(origin);
        return sortedNodes;

        void InPreOrder(T node)
        {
            if (node == null || sortedNodes.Contains(node))
            {
                return;
            }

            sortedNodes.Add(node);
            if (!edgesList.TryGetValue(node, out var relatedNodes))
            {
                return;
            }

            foreach (var item in relatedNodes)
            {
                InPreOrder(item);
            }
        }
    }
}
