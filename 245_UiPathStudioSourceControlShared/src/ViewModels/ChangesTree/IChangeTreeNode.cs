/*
 * A node in the changes tree, made recursive through ITreeModel, that exposes a display name, an
 * icon key, a status and two tooltips.
 */
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.ViewModels.ChangesTree
{
    public interface IChangeTreeNode : ITreeModel<IChangeTreeNode>
    {
        string Name { get; }
        string IconKey { get; }
        Status Status { get; }
        string Tooltip { get; }
        string StatusTooltip { get; }
    }
}
