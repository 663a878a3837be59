namespace UiPath.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// An element within a selector hierarchy.
    /// </summary>
    public class HierarchyElement
    {
        /// <summary>
        /// Initializes a new instance of the HierarchyElement class.
        /// </summary>
        public HierarchyElement() { }

        /// <summary>
        /// Element contained by this hierarchy element.
        /// </summary>
        public UiElement Element { get; set; }

        /// <summary>
        /// Tag associated with this hierarchy element.
        /// </summary>
        public SelectorTag Tag { get; set; }

        /// <summary>
        /// Gets the attributes of the attached tag (if any).
        /// </summary>
        /// <returns>The attributes of the attached tag if any, null otherwise.</returns>
        public SelectorAttribute[] GetAttributes()
        {
            return (this.Tag != null) ? this.Tag.GetAttributes() : null;
        }

        /// <summary>
        /// Tries to create a hierarchy starting from a node and going to another one.
        /// </summary>
        /// <param name="from">Start node. Can be null.</param>
        /// <param name="to">Destination node.</param>
        /// <param name="hierarchy">Created hierarchy. To be used only if method returns true.</param>
        /// <returns>Success of the operation.</returns>
        public static bool TryCreateHierarchy(UiElement from, UiElement to, out HierarchyElement[] hierarchy)
        {
            return HierarchyElement.CreateHierarchyImpl(from, to, out hierarchy) == null;
        }

        /// <summary>
        /// Creates a hierarchy starting from a node and going to another one.
        /// </summary>
        /// <param name="from">Start node. Can be null.</param>
        /// <param name="to">Destination node.</param>
        /// <returns>The created hierarchy.</returns>
        /// <exception cref="System.Exception">If an error occurred.</exception>
        public static HierarchyElement[] CreateHierarchy(UiElement from, UiElement to)
        {
            HierarchyElement[] ret;
            var exception = HierarchyElement.CreateHierarchyImpl(from, to, out ret);
            if (exception != null)
            {
                throw exception;
            }
            else
            {
                return ret;
            }
        }

        /// <summary>
        /// Performs the logic of creating a hierarchy. Called in CreateHierarchy and TryCreateHierarchy.
        /// </summary>
        /// <param name="from">Start node.</param>
        /// <param name="to">Destination node.</param>
        /// <param name="hierarchy">Created hierarchy. To be used only if method returns true.</param>
        /// <returns>An exception if the operation fails, null otherwise.</returns>
        internal static Exception CreateHierarchyImpl(UiElement from, UiElement to, out HierarchyElement[] hierarchy)
        {
            // Walks from "to" up through its parents until it meets "from", or past the root when
            // "from" is null. The list is built bottom-up and reversed at the end.
            var list = new List<HierarchyElement>();
            UiElement cEl = to;
            while (cEl != null)
            {
                list.Insert(list.Count, new HierarchyElement() { Element = cEl });
                if (from != null && ((IUiNode)cEl.uiNode).IsEqual(from.uiNode))
                {
                    break;
                }
                cEl = cEl.Parent();
            }
            // Only possible when "to" is null.
            if (list.Count < 1)
            {
                hierarchy = null;
                return new Exception();
            }
            if (from != null && cEl == null)
            {
                hierarchy = null;
                return new Exception();
            }
            // When "from" is null, a null Element is added, so a top-level hierarchy always begins
            // with it. For example, with from=null and the chain to→P→Root, the result is [null,
            // Root, P, to]. A given "from" was already added by the loop.
            if (cEl == null)
            {
                list.Insert(list.Count, new HierarchyElement() { Element = from });
            }
            list.Reverse();
            hierarchy = list.ToArray();
            return null;
        }

        /// <summary>
        /// Fixes the idx property of tags using the given hierarchy.
        /// </summary>
        /// <param name="hierarchy">Hierarchy to fix idxs for. TAGS of hierarchy elements are modified!</param>
        /// <exception cref="System.Exception">If an error occurred.</exception>
        public static void FixIdx(params HierarchyElement[] hierarchy)
        {
            var exception = FixIdxImpl(hierarchy);
            if (exception != null)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Tries to fix the idx property of tags using the given hierarchy.
        /// </summary>
        /// <param name="hierarchy">Hierarchy to fix idxs for. TAGS of hierarchy elements are modified!</param>
        /// <returns>Success of the operation.</returns>
        public static bool TryFixIdx(params HierarchyElement[] hierarchy)
        {
            return FixIdxImpl(hierarchy) == null;
        }

        /// <summary>
        /// Performs the logic of fixing a hierarchy's idxs. Called in FixIdx and TryFixIdx.
        /// </summary>
        /// <param name="hierarchy">Hierarchy to fix idxs for.</param>
        /// <returns>An exception in case of failure, null otherwise.</returns>
        internal static Exception FixIdxImpl(params HierarchyElement[] hierarchy)
        {
            // Each tagged element's idx is searched under the previous tagged element, not under
            // its direct parent. Untagged elements in between are skipped.
            UiElement last = null;
            foreach (var hElement in hierarchy)
            {
                if (hElement.Tag != null)
                {
                    var success = TryFixElementIdx(last, hElement.Element, hElement.Tag);
                    if (!success)
                    {
                        return new Exception("Could not fix tag idx");
                    }
                    last = hElement.Element;
                }
            }
            return null;
        }

        /// <summary>
        /// Tries to fix the idx attribute of a tag in order for it to match a given element.
        /// </summary>
        /// <param name="from">The node from which the elements matching the tag are searched. If the given tag is for top levels, this should be null.</param>
        /// <param name="to">The node which the tag is expected to identify.</param>
        /// <param name="tag">Tag to fix the idx for. The attribute idx is removed prior to operation.</param>
        /// <returns>Success of the operation.</returns>
        public static bool TryFixElementIdx(UiElement from, UiElement to, SelectorTag tag)
        {
            // Removes any old idx first so the search finds every sibling match and not only the
            // stale indexed one.
            tag.RemoveAttribute("idx");
            var tagSelector = new Selector().FromString(default(SelectorSerializationFlags), tag.ToString(default(TagSerializationFormat)));
            UiElement[] all;
            try {
                all = (from == null) ? new UiElement(SelectorStrategy.DEFAULT).FindAll(FindScope.FIND_TOP_LEVELS, tagSelector) : from.FindAll(FindScope.FIND_DESCENDANTS, tagSelector);
            } catch (System.Runtime.InteropServices.COMException) {
                return false;
            }
            for (int i = 0; i < all.Length; ++i)
            {
                if (all[i].Equals(to))
                {
                    if (all.Length != 1)
                    {
                        // The idx is 1-based and is only written when the tag alone is ambiguous.
                        // For example, being the third of five matches gives idx=3.
                        tag.SetAttribute("idx", i + 1);
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
