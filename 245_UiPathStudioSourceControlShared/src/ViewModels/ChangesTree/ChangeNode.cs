/*
 * Leaf node for one file change. It copies the change's path, status and description into its
 * display properties and enables the show-changes action.
 */
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.ViewModels.ChangesTree
{
    public class ChangeNode : BaseNode, IFileChangeTreeNode
    {
        public ChangeNode(string name, IChange change, IChangeTreeNode parent) : base(name, parent)
        {
            Change = change;
            CanShowChanges = true;
            LocalItemPath = change.LocalItemPath;
            Status = change.Status;
            Tooltip = change.LocalItemPath;
            StatusTooltip = change.Description;
        }

        public string LocalItemPath { get; }

        public IChange Change { get; }
    }
}
