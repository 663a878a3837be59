/*
 * Groups subgroups and file change nodes in the changes tree and derives one status for the whole
 * group. GetChildren lists subgroups first, then changes. UpdateStatus reads each subgroup's
 * stored Status, so subgroups must be updated before their parent.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Extensions;

namespace UiPath.Studio.SourceControl.Shared.ViewModels.ChangesTree
{
    public class ChangeGroupNode : BaseNode
    {
        public ChangeGroupNode(IChangeGroup group, IChangeTreeNode parent) : base(group.DisplayName, parent)
        {
            Tooltip = group.PathDescription;
        }

        public IReadOnlyCollection<ChangeNode> Changes { get; set; }

        public IReadOnlyCollection<ChangeGroupNode> Children { get; set; }

        public override IReadOnlyCollection<IChangeTreeNode> GetChildren(bool refresh = false)
        {
            return (Children ?? NoChildren).Concat(Changes ?? NoChildren).ToList();
        }

        /// <summary>
        /// Keeps the first child status only if every subgroup and every change shares it, and a
        /// null list counts as matching. A uniform MovedAndChanged becomes Changed. Example: Added
        /// and Added give Added; Added beside a Deleted subgroup gives Changed; with both lists
        /// null the result is Unchanged.
        /// </summary>
        private static Status GetGroupStatus(ChangeGroupNode node)
        {
            // The first status comes from the direct changes if that list is set, and otherwise
            // from each subgroup's own status.
            var childrenStatus = node.Changes?.Select(c => c.Change.Status) ??
                                 node.Children?.Select(c => c.Status);
            var childStatus = childrenStatus?.FirstOrDefault() ?? Status.Unchanged;
            var status = HasStatusEverywhere(node, childStatus)
                ? childStatus == Status.MovedAndChanged ? Status.Changed : childStatus
                : Status.Changed;
            return status;
        }

        private static bool HasStatusEverywhere(ChangeGroupNode node, Status status)
        {
            return ((node.Children?.All(c => c.Status == status)) ?? true) &&
                   ((node.Changes?.All(c => c.Status == status)) ?? true);
        }

        public void UpdateStatus()
        {
            var groupStatus = GetGroupStatus(this);
            Status = groupStatus;
            // The tooltip text is derived from the status just computed.
            StatusTooltip = groupStatus.GetChangeDescription();
        }
    }
}
