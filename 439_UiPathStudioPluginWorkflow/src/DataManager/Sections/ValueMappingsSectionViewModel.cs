/*
 * Lists the variables declared on the enabled activities of the active workflow as value mapping
 * nodes, leaving out the root activity, and rebuilds the list on each active document change.
 * UpdateInternal takes the variables from GetAllNonRootVariables, names each one by its Name
 * property, sorts them by name and shows each with the AssignIcon key. The service subscription is
 * removed on dispose.
 */
using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.DataManager.Sections;

public class ValueMappingsSectionViewModel : DataManagerSectionViewModel
{
    #region Constructors

    public ValueMappingsSectionViewModel(
        IOwnable<BaseDataManagerNodeModel> parent,
        Action notifyParentAfterUpdate,
        IDataManagerService dataManagerService) : base(
        parent,
        new ValueMappingsSectionModel(strings.DataManager_ValueMappingsLabel),
        notifyParentAfterUpdate,
        dataManagerService)
    {
        dataManagerService.ActiveDocumentChanged += DataManagerServiceOnActiveDocumentChanged;
    }

    #endregion


    #region Protected Methods

    /// <summary>
    /// The method has no await, so it runs synchronously. A missing Name property or value gives a
    /// null name.
    /// </summary>
    protected override async Task<List<BaseDataManagerNodeModel>> UpdateInternal() =>
        GetAllNonRootVariables()
            .Select(variable =>
            {
                string name = variable.Properties["Name"]?.Value?.ToString();
                return new WorkflowNodeModel(variable, name);
            })
            .OrderBy(model => model.Name)
            .Cast<BaseDataManagerNodeModel>()
            .ToList();

    protected override BaseDataManagerNodeViewModel ChildModelToViewModel(BaseDataManagerNodeModel childModel)
    {
        return new ValueMappingNodeViewModel(this, (WorkflowNodeModel) childModel, _dataManagerService,
            iconKey: "AssignIcon");
    }
    #endregion

    #region Private Methods

    private IEnumerable<ModelItem> GetAllNonRootVariables()
    {
        var enabledActivities = _dataManagerService.GetEnabledActivities();
        if (enabledActivities is null)
            return Enumerable.Empty<ModelItem>();

        // With no active designer, root is null. The Where then only drops null entries, and the
        // variables of every enabled activity are listed.
        var root = _dataManagerService.TryGetActiveWorkflowDesigner()?.GetRootModelItem();

        // ToArray takes a snapshot, so later changes to the activity list don't alter this result.
        return enabledActivities
            .Where(a => a != root)
            .SelectMany(c => c?.GetVariableCollection() ?? Enumerable.Empty<ModelItem>())
            .ToArray();
    }

    #endregion


    #region Event Handlers

    private async void DataManagerServiceOnActiveDocumentChanged(object sender, string e)
    {
        await Update(true);
    }

    #endregion


    #region Dispose

    protected override void Dispose(bool disposing)
    {
        // The handler is detached on explicit dispose so the service stops holding this view
        // model.
        if (disposing)
            _dataManagerService.ActiveDocumentChanged -= DataManagerServiceOnActiveDocumentChanged;

        base.Dispose(disposing);
    }

    #endregion
}
