/*
 * Collects the IdRefs of the activities in a workflow file that count as coverable.
 * GetCoverableActivityIds takes the model service from the designer already open for that path,
 * found through the designer repository. When no designer is open, it reads the XAML and builds a
 * standalone editing context and model tree around it. The activities of that model are then
 * filtered by GetIdRefs, which keeps only items that have a non-empty IdRef, are not delegate
 * arguments, are not reported as commented and are tracked. A null or empty path, or a missing
 * model service, gives an empty sequence.
 */
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Activities.Presentation.ViewState;
using System.Activities.Statements;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using System.Collections.Generic;
using System;
using System.Linq;

namespace UiPath.Studio.Plugin.Workflow.Execution.Services
{
    class CoverableActivityReader : ICoverableActivityReader
    {
        private readonly IDesignerRepository _designerRepository;
        private readonly IRefactoringsService _refactoringsService;
        private readonly IWorkflowXamlReader _xamlReader;

        public CoverableActivityReader(IDesignerRepository designerRepository, IRefactoringsService refactoringsService, IWorkflowXamlReader xamlReader)
        {
            _designerRepository = designerRepository;
            _refactoringsService = refactoringsService;
            _xamlReader = xamlReader;
        }

        /// <summary>
        /// GetIdRefs is an iterator, so the filtering runs only when the caller enumerates the
        /// result, and it reads from the model service obtained here.
        /// </summary>
        public IEnumerable<string> GetCoverableActivityIds(string workflowPath)
        {
            if (string.IsNullOrEmpty(workflowPath))
            {
                return Enumerable.Empty<string>();
            }

            var modelService = GetModelService(workflowPath);
            if (modelService != null)
            {
                var activities = modelService.GetActivities();
                return GetIdRefs(activities);
            }

            else return Enumerable.Empty<string>();
        }

        private ModelService GetModelService(string workflowPath)
        {
            var designer = GetDesigner(workflowPath);
            if (designer != null)
            {
                return designer.GetService<ModelService>();
            }
            else
            {
                // No designer is open for this path, so the workflow is loaded from the file
                // through the XAML reader and given its own editing context.
                var loadedActivityBuilder = _xamlReader.LoadFromFile(workflowPath);
                var editingContext = new EditingContext();

                var modelTreeManager = new ModelTreeManager(editingContext);

                // Load builds the model tree over the loaded builder; the ModelService returned
                // below is read back from this same editing context.
                modelTreeManager.Load(loadedActivityBuilder);

                var inspectedActivity = new DynamicActivity { Implementation = () => loadedActivityBuilder.Implementation };
                try
                {
                    // A failure here is traced and swallowed, so the model service is still
                    // returned and its ids can still be read.
                    WorkflowInspectionServices.CacheMetadata(inspectedActivity);
                }
                catch (Exception error)
                {
                    error.Trace(null);
                }

                // The editing context is left undisposed so the returned service stays usable
                // while its activities are read.
                return editingContext.Services.GetService<ModelService>();
            }
        }

        private IEnumerable<string> GetIdRefs(IEnumerable<ModelItem> modelItems)
        {
            // A null sequence gives an empty result rather than an exception.
            if (modelItems is null)
            {
                yield break;
            }

            foreach (var modelItem in modelItems)
            {
                var idRef = WorkflowViewState.GetIdRef(modelItem.GetCurrentValue() as Activity);
                // All four checks must pass: an activity that has an IdRef but that IsCommented
                // reports as commented, through the refactorings service, is left out.
                if (!string.IsNullOrEmpty(idRef) &&
                    !modelItem.IsDelegateArgument() &&
                    !modelItem.IsCommented(_refactoringsService) &&
                    modelItem.IsTracked())
                {
                    yield return idRef;
                }
            }
        }

        private IWorkflowDesigner GetDesigner(string workflowPath) => _designerRepository.GetDesignerByFilePath(workflowPath);
    }
}
