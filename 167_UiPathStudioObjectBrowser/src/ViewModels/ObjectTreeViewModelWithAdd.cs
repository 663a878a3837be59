/*
 * Defines an object tree view model with an Add command and a tooltip that fits the node it would
 * add to. The command forwards to the AddCommand of the local UI service, using the selected node,
 * or the first tree node when nothing is selected. CanExecute and the tooltip are refreshed when
 * SelectedItem or IsReadOnly changes, and after the inner command has executed. It needs the local
 * services bundle, because only that bundle exposes a UI service usable as IAddCommandCapable.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.ObjectBrowser.NodeModels;
using System;
using NodeTreeView = UiPath.Studio.App.Desktop.TreeNodes.TreeNodeViewModel<UiPath.Studio.ObjectBrowser.NodeModels.INodeModel>;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    public class ObjectTreeViewModelWithAdd : ObjectTreeViewModelBase
    {
        private readonly IAddCommandCapable _addCommandCapable;

        public ObjectTreeViewModelWithAdd(ObjectTreeViewModelLocalServices services) : base(services)
        {
            // A null UI service stops construction with an ArgumentException.
            _addCommandCapable = services.ObjectBrowserUiService ??
                                 throw new ArgumentException("you're doing it wrong.");
            AddCommand = _commandFactory.CreateCommand(OnAddExecute, CanExecuteAdd);
            // Executing the inner command can change what Add may do next, so its Executed event
            // makes this command query CanExecute again.
            _addCommandCapable.AddCommand.Executed += (sender, e) => { AddCommand.RaiseCanExecuteChanged(); };
        }

        public ICommandBase AddCommand { get; private set; }

        public string AddCommandToolTip
        {
            get
            {
                // The tooltip follows the target node's type, for example an "App" node gets the
                // add-screen tooltip. An unlisted type, or a node with no object model, gets the
                // default tooltip.
                var (valueFound, node) = GetNodeForAdd().GetObjectNodeModel();

                if (valueFound)
                {
                    switch (node.Type)
                    {
                        case "App":
                            return Resources.AddNewScreen_ToolTip;
                        case "Screen":
                            return Resources.AddNewUIElement_Tooltip;
                        case "Library":
                            return Resources.AddNewApplication_ToolTip;
                        default:
                            return Resources.AddDefault_ToolTip;
                    }
                }

                return Resources.AddDefault_ToolTip;
            }
        }

        private bool CanExecuteAdd()
        {
            return _addCommandCapable.AddCommand.CanExecute(GetNodeForAdd());
        }

        private void OnAddExecute()
        {
            _addCommandCapable.AddCommand.Execute(GetNodeForAdd());
        }

        private NodeTreeView GetNodeForAdd()
        {
            // Falls back to the first root node, or to null for an empty tree. The inner command's
            // CanExecute and Execute receive that null.
            return SelectedItem ?? TreeItems.FirstOrDefault();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Raising AddCommandToolTip re-enters this method, but that name does not match here,
            // so there is no loop. AddCommand uses ?. because the base constructor runs before
            // AddCommand is assigned.
            if (propertyName == nameof(SelectedItem) || propertyName == nameof(IsReadOnly))
            {
                OnPropertyChanged(nameof(AddCommandToolTip));
                AddCommand?.RaiseCanExecuteChanged();
            }
        }
    }
}
