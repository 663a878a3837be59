/*
 * View model for a screen node in the object browser tree. It picks a tooltip from the node's
 * description or its source, shows a full-color icon and name only when some content item matches
 * the project language, and accepts a drop only when every dragged node's type is a valid child of
 * this screen's type.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.NodeModels;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    public class ScreenViewModel : ObjectNodeViewModel, IScreenViewModel
    {
        public delegate ScreenViewModel Factory(TreeNodeViewModel<INodeModel> parent, INodeModel model);

        public ScreenViewModel(TreeNodeViewModel<INodeModel> parent, INodeModel model, ObjectNodeViewModelServices services)
            : base(parent, model, services)
        {
            // Tooltip order: the node's own description, otherwise a text chosen by whether the
            // source is the machine (snippets) source or a project source.
            if (ObjectNodeModel.Description != null)
            {
                Tooltip = ObjectNodeModel.Description;
            }
            else
            {
                if (ObjectNodeModel.Source == services.BrowserService.GetMachineSource())
                {
                    Tooltip = Resources.SnippetsDescriptors_ScreenTooltip;
                }
                else
                {
                    Tooltip = Resources.ProjectUIDescriptors_ScreenTooltip;
                }
            }
        }

        /// <summary>
        /// The hand cursor shows that dragging is allowed.
        /// </summary>
        public override Cursor Cursor => CanBeginDrag() ? Cursors.Hand : Cursors.Arrow;

        public override bool ShowColoredIcon
        {
            get
            {
                var list = _contentItems.Value;
                // A null list counts as no match, so the icon stays uncolored.
                return list != null && list.Any(a => a.SameAsProjectLanguage);
            }
        }

        /// <summary>
        /// Nodes with no matching content item show their name at half opacity.
        /// </summary>
        public override double DisplayNameOpacity => ShowColoredIcon ? 1 : 0.5;

        protected override string IconKey => "ScreenIcon";

        public override bool CanAcceptDrop(IDataObject draggedDataObject)
        {
            var baseResult = base.CanAcceptDrop(draggedDataObject);
            if (!baseResult)
                return false;

            var dataObjs = draggedDataObject.GetData("RawObjectDragKey") as IObjectBrowserNodeViewModel[];

            // One dragged item with a null or empty type, or with a type outside this screen's
            // allowed child types, rejects the whole drop.
            return dataObjs.All(item =>
            {
                var type = item.ObjectNodeModel?.Type;
                var selfType = ObjectNodeModel.Type;

                if (type == null)
                    return false;

                var validChildTypes = Utils.GetChildTypes(selfType);
                return !string.IsNullOrEmpty(type) && validChildTypes.Contains(type);
            });
        }
    }

    /// <summary>
    /// Joins the node, drag-event and publish contracts that a screen node offers.
    /// </summary>
    public interface IScreenViewModel: IObjectBrowserNodeViewModel, IObjectBrowserNodeDragEvents, IPublishableObject
    {
    }
}
