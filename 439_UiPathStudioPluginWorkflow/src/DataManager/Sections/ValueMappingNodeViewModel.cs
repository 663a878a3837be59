/*
 * Tree node for one variable in the value mappings section. Executing it focuses the activity that
 * holds the variable, not the variable itself. Its context menu gains value mapping entries from
 * the IDataManagerMenuProvider service when that service is registered and returns an item.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.DataManager.Interfaces;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.DataManager.Sections;

public class ValueMappingNodeViewModel : WorkflowNodeViewModel
{
    public ValueMappingNodeViewModel(
        ITreeNodeViewModel<BaseDataManagerNodeModel> parent,
        WorkflowNodeModel model,
        IDataManagerService dataManagerService,
        DrawingImage icon = null,
        string iconKey = null) :
        base(parent, model, dataManagerService, icon, iconKey)
    {

    }

    #region Public Methods

    public override void Execute()
    {
        // If Model is not a WorkflowNodeModel, the ?. chain yields null and null is passed to
        // FocusActivity.
        _dataManagerService.FocusActivity((Model as WorkflowNodeModel)?.ModelItem.GetHoldingParent());
    }
    #endregion

    #region Protected Methods

    protected override void AddMenuItems(ObservableCollection<IContextMenuItemViewModel> menuItems)
    {
        var valueMappingPopupMenuItems =
            _dataManagerService
                .GetService<IDataManagerMenuProvider>()
                ?.GetValueMappingMenuItems((WorkflowNodeModel) Model);

        // When the provider is missing or returns null, the menu keeps only the base items.
        if (valueMappingPopupMenuItems is not null)
            menuItems.Add(valueMappingPopupMenuItems);
    }
    #endregion

}
