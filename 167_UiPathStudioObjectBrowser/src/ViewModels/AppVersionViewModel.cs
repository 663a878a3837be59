/*
 * Defines the tree node for one version of an application in the object browser. The constructor
 * picks a tooltip and sets up the publish command from the base class. The node takes drops only
 * when every dragged node is of type "Screen".
 */
using System;
using System.Linq;
using System.Windows;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.ObjectBrowser.NodeModels;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    public class AppVersionViewModel : ObjectNodeViewModel, IAppVersionViewModel, IObjectBrowserNodeViewModel
    {
        public delegate AppVersionViewModel Factory(TreeNodeViewModel<INodeModel> parent, INodeModel model);

        public AppVersionViewModel(TreeNodeViewModel<INodeModel> parent, INodeModel model, ObjectNodeViewModelServices services) : base(parent, model, services)
        {
            // Tooltip
            if (ObjectNodeModel.Description != null)
            {
                Tooltip = ObjectNodeModel.Description;
            }
            else if (ReferenceEquals(ObjectNodeModel.Source, services.BrowserService.GetMachineSource()))
            {
                Tooltip = Resources.SnippetsDescriptors_ApplicationVersionTooltip;
            }

            SetupPublishCommand();
        }

        protected override string IconKey => "VersionIcon";

        public override bool CanAcceptDrop(IDataObject draggedDataObject)
        {
            if (!base.CanAcceptDrop(draggedDataObject))
            {
                return false;
            }

            // Every dragged node must have the exact type "Screen". A node with no model or no
            // type is rejected. An empty array passes, because All is true when there are no
            // items.
            return (draggedDataObject
                .GetData("RawObjectDragKey") as IObjectBrowserNodeViewModel[]).All(item =>
                {
                    var type = item.ObjectNodeModel?.Type;
                    if (type == null)
                    {
                        return false;
                    }

                    return !string.IsNullOrEmpty(type) && type.Equals("Screen");
                });
        }
    }
}
