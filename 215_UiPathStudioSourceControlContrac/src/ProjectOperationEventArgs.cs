/*
 * Event data naming the operation run on a project, and a subclass that also carries the set of
 * affected item paths.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public class ProjectOperationEventArgs : EventArgs
    {
        public ProjectOperationEventArgs(OperationType operationType)
        {
            OperationType = operationType;
        }

        public OperationType OperationType { get; }
    }

    public class ProjectItemsEventArgs : ProjectOperationEventArgs
    {
        public ProjectItemsEventArgs(OperationType operationType) : base(operationType)
        {
            AffectedItems = new HashSet<string>();
        }

        /// <summary>
        /// Chains to the operation-only constructor, then replaces its empty set with a one-element
        /// set. A null path is stored as a member of that set.
        /// </summary>
        public ProjectItemsEventArgs(string affectedItem, OperationType operationType) : this(operationType)
        {
            AffectedItems = new HashSet<string> { affectedItem };
        }

        public ProjectItemsEventArgs(ISet<string> affectedItems, OperationType operationType) : this(operationType)
        {
            // A null set becomes an empty set, so AffectedItems is never null. A non-null set is
            // kept as the same reference, not copied.
            AffectedItems = affectedItems ?? new HashSet<string>();
        }

        public ISet<string> AffectedItems { get; }
    }
}
