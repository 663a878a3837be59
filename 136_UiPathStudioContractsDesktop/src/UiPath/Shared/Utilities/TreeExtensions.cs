using System;
using System.Collections.Generic;

namespace UiPath.Shared.Utilities
{
    public static class TreeExtensions
    {
        /// <summary>The nodes of the tree under <paramref name="root"/> (itself included) that match, depth first.</summary>
        public static IEnumerable<T> Traverse<T>(this T root, Func<T, IEnumerable<T>> children, Func<T, bool> predicate)
        {
            var pending = new Stack<T>();
            pending.Push(root);
            while (pending.Count > 0)
            {
                var node = pending.Pop();
                if (node == null)
                {
                    continue;
                }

                if (predicate(node))
                {
                    yield return node;
                }

                var nodeChildren = new List<T>(children(node) ?? Array.Empty<T>());
                for (var i = nodeChildren.Count - 1; i >= 0; i--)
                {
                    pending.Push(nodeChildren[i]);
                }
            }
        }
    }
}
