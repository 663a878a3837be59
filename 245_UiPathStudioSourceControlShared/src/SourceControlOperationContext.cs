/*
 * Collects project update events during a source control operation so they can be raised as one
 * combined event, and carries a flag telling whether the operation runs synchronously.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared
{
    public class SourceControlOperationContext
    {
        public List<ProjectOperationEventArgs> PendingUpdates { get; } = new List<ProjectOperationEventArgs>();
        public bool RunSynchronously { get; set; }

        public ProjectItemsEventArgs AggregateUpdates()
        {
            // The last pending update supplies the operation type of the combined event; with no
            // pending updates the method returns null.
            var update = PendingUpdates?.LastOrDefault();
            if (update != null)
            {
                // Only ProjectItemsEventArgs entries contribute items and other event types are
                // skipped; duplicates collapse, so updates with items {a, b} and {b, c} give {a,
                // b, c}.
                var affectedItems = PendingUpdates
                    .Select(p => p as ProjectItemsEventArgs)
                    .Where(p => p != null)
                    .SelectMany(p => p.AffectedItems);

                return new ProjectItemsEventArgs(new HashSet<string>(affectedItems.Distinct()), update.OperationType);
            }

            return null;
        }
    }
}
