using System.Collections.Generic;
using System.Windows;

namespace WpfHook.Search.Element
{
    static class WpfTree
    {
        /// <summary>
        /// Goes down from the root, each time into the child that is the visual hit or one of its
        /// ancestors, and returns the deepest element so reached (the root when no child leads on).
        /// </summary>
        public static Element FromVisualHit_GuidedTopDown(Element root, DependencyObject visualHit, List<DependencyObject> visualAncestors)
        {
            var path = new HashSet<DependencyObject>(visualAncestors ?? new List<DependencyObject>());
            if (visualHit != null)
                path.Add(visualHit);
            var current = root;
            while (current != null && current.Elem != visualHit)
            {
                Element next = null;
                foreach (var child in current.GetChildren())
                {
                    if (child.Elem != null && path.Contains(child.Elem))
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                    break;
                current = next;
            }
            return current;
        }
    }
}
