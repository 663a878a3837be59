/*
 * Fallback tree node for items of no recognized kind. Its label is built by inserting the model's
 * name into a localized format string.
 */
using System.Windows.Media;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.DataManager.ItemModels;

namespace UiPath.Studio.Plugin.Workflow.DataManager.ViewModels
{
    internal class DataManagerUnknownNodeViewModel : TreeNodeViewModel<DataManagerItemModel>    
    {
        public DataManagerUnknownNodeViewModel(TreeNodeViewModel<DataManagerItemModel> parent, DataManagerItemModel model, DrawingImage icon = null, IResourceIconsService resourceIconsService = null) : base(parent, model, icon, resourceIconsService) 
        {
            // The model must not be null here because its Name is read. A null Name formats as
            // empty text.
            DisplayName = string.Format(strings.DataManager_UnknownTreeNode, model.Name);
        }
    }
}
