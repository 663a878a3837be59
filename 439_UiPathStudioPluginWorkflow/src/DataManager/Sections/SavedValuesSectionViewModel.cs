/*
 * Builds the data manager section that lists the saved values of the active workflow and rebuilds
 * it on each active document change. UpdateInternal reads the designer's root model item. For
 * legacy projects it collects binding definitions from the activity binding service; otherwise it
 * takes the root's variable saved values and wraps each in a WorkflowNodeModel.
 * ChildModelToViewModel uses the same legacy check to pick the node view model type.
 * RestoreExpandedState carries expansion over by model item and then by name for non-legacy
 * projects. The service subscription made in the constructor is removed on dispose.
 */
using System;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.DataManager.Sections;

public class SavedValuesSectionViewModel : DataManagerSectionViewModel
{
    #region Constructors

    public SavedValuesSectionViewModel(
        IOwnable<BaseDataManagerNodeModel> parent,
        Action notifyParentAfterUpdate,
        IDataManagerService dataManagerService) : base(
        parent,
        new SavedValuesSectionModel(Workflow.LocalizationResources.strings.DataManager_VariablesLabel),
        notifyParentAfterUpdate,
        dataManagerService)
    {
        dataManagerService.ActiveDocumentChanged += DataManagerServiceOnActiveDocumentChanged;
    }

    #endregion


    #region Protected Methods

    protected override async Task<List<BaseDataManagerNodeModel>> UpdateInternal()
    {
        var children = new List<BaseDataManagerNodeModel>();

        // A missing designer, a designer that is not an IServiceContainer or a missing
        // ModelService all give a null root and an empty section.
        var rootModelItem = (_dataManagerService.TryGetActiveWorkflowDesigner() as IServiceContainer)?.GetService<ModelService>()?.Root;

        if (rootModelItem is null)
            return children;

        if (_dataManagerService.CurrentProjectUsesLegacySavedValues())
        {
            try
            {
                var bindingService = _dataManagerService.GetService<IActivityBindingService>();

                if (bindingService is null)
                    return children;

                var bindingContext = bindingService.GetBindingContextFor(rootModelItem);

                // Each legacy entry is named by its expression preview text and sorted by Name.
                // The non-legacy branch keeps the order returned by GetVariableSavedValues.
                var legacySavedValues =
                    bindingService.GetAllBindingDefinitions(bindingContext)
                        .Select(modelItemAndExpression => new WorkflowNodeModel(modelItemAndExpression.SourceModelItem, ((ExpressionWithPreview)modelItemAndExpression).ExpressionPreview.Preview))
                        .OrderBy(model => model.Name);

                children.AddRange(legacySavedValues);
            }
            catch (RecoverableException e)
            {
                // OrderBy reads the whole query before AddRange adds anything, so a
                // RecoverableException is traced and leaves the section empty.
                Trace.TraceError(e.ToString());
            }
        }
        else
        {
            var savedValues = rootModelItem.GetVariableSavedValues()
                .Select(modelItem => new WorkflowNodeModel(modelItem, modelItem.GetVariableName()));

            children.AddRange(savedValues);
        }

        return children;
    }

    protected override BaseDataManagerNodeViewModel ChildModelToViewModel(BaseDataManagerNodeModel childModel)
    {
        // No view model is produced while there is no active workflow root.
        if (GetRootModelItem() is null)
            return null;

        // If the project is legacy use the Legacy Saved Values node.
        if (_dataManagerService.CurrentProjectUsesLegacySavedValues())
        {
            return new LegacySavedValueNodeViewModel(
                this,
                (WorkflowNodeModel) childModel,
                _dataManagerService);
        }

        return new VariableNodeViewModel(
            this,
            (WorkflowNodeModel) childModel,
            _dataManagerService);
    }

    /// <summary>
    /// Returns one flag per new child, in the same order. Example: old node for item x expanded and
    /// old node named B collapsed. A new node for x (renamed) gets true by item, a new item named B
    /// gets false by name, and anything else gets false.
    /// </summary>
    protected override IList<bool> RestoreExpandedState(
        IList<BaseDataManagerNodeModel> newChildren,
        IList<ITreeNodeViewModel<BaseDataManagerNodeModel>> oldChildren)
    {
        // If the project is legacy use the default approach for restoring the state.
        if (GetRootModelItem() is null || _dataManagerService.CurrentProjectUsesLegacySavedValues())
            return base.RestoreExpandedState(newChildren, oldChildren);

        var result = new List<bool>();
        // ToDictionary throws on duplicate keys, so two old nodes with the same model item make
        // this fail; nodes sharing a display name keep the state of the first of them.
        var oldByModelItem = oldChildren.ToDictionary(
            oldChild => ((WorkflowNodeModel) oldChild.Model).ModelItem,
            oldChild => oldChild.IsExpanded);

        var oldByName = oldChildren.GroupBy(oldChild => oldChild.DisplayName).ToDictionary(
            group => group.Key,
            group => group.First().IsExpanded);

        foreach (var newChild in newChildren.Cast<WorkflowNodeModel>())
        {
            var newModelItem = newChild.ModelItem;
            // The variable name is matched against the old nodes' DisplayName.
            var newName = newModelItem.GetVariableName();

            // Matching the same model item wins over a name match, so a renamed variable keeps its
            // state.
            if (oldByModelItem.ContainsKey(newModelItem))
            {
                result.Add(oldByModelItem[newModelItem]);
            }
            else if (oldByName.ContainsKey(newName))
            {
                result.Add(oldByName[newName]);
            }
            else
            {
                result.Add(false);
            }
        }

        return result;
    }

    #endregion


    #region Private Methods

    private ModelItem GetRootModelItem()
    {
        return (_dataManagerService.TryGetActiveWorkflowDesigner() as IServiceContainer)?.GetService<ModelService>()?.Root;
    }

    #endregion


    #region Event Handlers

    /// <summary>
    /// Rebuilds the list for the newly active document.
    /// </summary>
    private async void DataManagerServiceOnActiveDocumentChanged(object sender, string e)
    {
        await Update(true);
    }

    #endregion


    #region Dispose

    protected override void Dispose(bool disposing)
    {
        // The service's event holds a reference to this view model, so the handler is detached on
        // explicit dispose.
        if (disposing == true)
            _dataManagerService.ActiveDocumentChanged -= DataManagerServiceOnActiveDocumentChanged;

        base.Dispose(disposing);
    }

    #endregion
}
