/*
 * Tracks the building of one mobile selector tag for a source tree node by stacking attribute
 * predicates and asking the subclass's ComputeUniqueness whether the current set is unique.
 * NewPredicateUnique adds a predicate and reports IsUnique in one step, and RemoveLastPredicate
 * undoes the latest addition. AllPredicates tests a node against the whole stack.
 * AllMatchesAreDescendants walks each entry of Matches up its parent chain to see whether it is
 * Source or lies beneath it.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.MobileAutomation.Models;
using UiPath.MobileAutomation.Models.Selectors;

namespace UiPath.MobileAutomation.DesignTime.Selectors.Native
{
    internal abstract class SelectorTagBuildResult<T> : SelectorTagBuildResult
        where T : MobileElementTreeNode<T>
    {
        protected IList<T> Matches;
        private readonly List<System.Func<T, bool>> _predicates = new List<System.Func<T, bool>>();

        protected SelectorTagBuildResult(T source)
        {
            Source = source;
            SelectorTag = new SelectorTagModel("mbl");
        }

        public override MobileElementTreeNode TreeNode => Source;

        public bool IsUnique { get; protected set; }

        public bool IsStrong { get; set; }

        public T Source { get; }

        public bool AllPredicates(T node) => _predicates.All(p => p(node));

        public void AddPredicate(System.Func<T, bool> predicate) => _predicates.Add(predicate);

        /// <summary>
        /// The predicate is added before recomputing, so IsUnique reflects the new set; a caller
        /// discarding a non-unique attempt must call RemoveLastPredicate itself.
        /// </summary>
        public bool NewPredicateUnique(System.Func<T, bool> predicate)
        {
            AddPredicate(predicate);
            ComputeUniqueness();

            return IsUnique;
        }

        public void RemoveLastPredicate()
        {
            if (_predicates.Count == 0)
                throw new System.InvalidOperationException("Must have at least one attribute");
            _predicates.RemoveAt(_predicates.Count - 1);
        }

        public abstract void ComputeUniqueness();

        /// <summary>
        /// Also returns true when Matches is empty, since no match fails the check.
        /// </summary>
        public bool AllMatchesAreDescendants()
        {
            foreach (var match in Matches)
                if (!SelfOrParentIsSource(match))
                    return false;

            return true;
        }

        private bool SelfOrParentIsSource(T node)
        {
            if (node == null)
            {
                return false;
            }

            if (node == Source)
            {
                return true;
            }

            return SelfOrParentIsSource(node.Parent);
        }
    }

    public abstract class SelectorTagBuildResult
    {
        public SelectorTagModel SelectorTag { get; protected set; }

        public abstract MobileElementTreeNode TreeNode { get; }
    }
}
