/*
 * Maps activity ids in a generated workflow file back to the ids of matching activities in a
 * source workflow open in the designer, pairing them by positional id. Source positions come from
 * the open designer's model service. The generated file is loaded into a new designer from the
 * factory, and its positions are inverted so each source position can be looked up. Only positions
 * present on both sides produce an entry, keyed by generated id.
 */
using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Models;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Services;

namespace UiPath.Studio.Plugin.Workflow.Debugger.WorkflowTransform.Services;

internal interface IIdMapper
{
    Task<Dictionary<string, string>> BuildIdMapAsync(
        IDesignerOwner designer,
        ModelItem sourceModelItem,
        string generatedFilePath);
}

internal sealed class IdMapper : IIdMapper
{
    private readonly Func<IWorkflowDesigner> _workflowDesignerFactory;
    private readonly IDispatcherService _dispatcherService;

    public IdMapper(Func<IWorkflowDesigner> workflowDesignerFactory, IDispatcherService dispatcherService)
    {
        _workflowDesignerFactory = workflowDesignerFactory;
        _dispatcherService = dispatcherService;
    }

    public async Task<Dictionary<string, string>> BuildIdMapAsync(
        IDesignerOwner designer, ModelItem sourceModelItem, string generatedFilePath)
    {
        // Both the open designer's model and the newly loaded one are read inside this dispatcher
        // callback, and the returned task completes with the map it builds.
        return await _dispatcherService.InvokeAsync(async () =>
        {
            var rootId = ActivityPositionalId.RootId + 0;
            var sourceWorkflowIds = new ActivityPositionalIdService()
                .BuildPath(designer.GetService<IModelService>(), sourceModelItem, rootId);

            var generatedWorkflowIds = await GetGeneratedWorkflowIds(generatedFilePath);
            // Inverts the generated ids so they can be found by position; ToDictionary throws if
            // two generated activities share a positional id.
            var reverseMap = generatedWorkflowIds.ToDictionary(
                p => p.Value,
                p => p.Key);

            var map = new Dictionary<string, string>(sourceWorkflowIds.Count);

            foreach (var sourceEntry in sourceWorkflowIds)
            {
                // Source activities with no generated counterpart are left out, e.g. source
                // activity S and generated activity G at the same position give map[G] = S.
                if (reverseMap.TryGetValue(sourceEntry.Value, out var generatedActivityId))
                    map[generatedActivityId.ToString()] = sourceEntry.Key.ToString();
            }

            return map;
        });
    }

    private async Task<IReadOnlyDictionary<ActivityId, ActivityPositionalId>> GetGeneratedWorkflowIds(string generatedFilePath)
    {
        // Each call creates a new designer, which must also be an IDesignerOwner, since the
        // as-cast otherwise yields null.
        var generatedWorkflowDesigner = _workflowDesignerFactory();
        var generatedDesigner = generatedWorkflowDesigner as IDesignerOwner;
        // The model is read only after loading has finished.
        await generatedWorkflowDesigner.LoadAsync(generatedFilePath);

        var modelService = generatedWorkflowDesigner.GetService<IModelService>();
        var generatedWorkflowIds = new ActivityPositionalIdService()
            .BuildPath(modelService, generatedDesigner.GetRootModelItem(), null);
        return generatedWorkflowIds;
    }
}
