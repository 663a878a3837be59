/*
 * Enforces where trigger activities may appear in workflows and keeps trigger arguments in step
 * with them. A type counts as a trigger when its loaded metadata has a tag starting with the
 * trigger prefix, and every other check builds on IsTriggerActivity. ValidateTriggers reacts to
 * designer model changes: each added trigger passes through the rules in HandleAddingTriggers, and
 * the first rule that fails is reverted through the undo engine with a warning. Removing the last
 * trigger clears the trigger arguments. Trigger lookup reads an open designer's model when one
 * exists and falls back to workflow models from the database adapter otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Activities.Presentation.View;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Shared;
using UiPath.Shared.Utilities;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.DataBaseServer.Shared;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal class TriggerService : ITriggerService
    {
        private const string TriggerActivityTagPrefix = "Trigger.";

        private readonly ISimpleMessageBoxService _simpleMessageBoxService;
        private readonly IProjectWrapper _projectWrapper;
        private readonly IActivityLoaderService _activityLoaderService;
        private readonly ITriggerArgumentService _triggerArgumentService;
        private readonly IDesignerRepository _designerRepository;
        private readonly IDispatcherService _dispatcherService;
        private readonly IDataBaseAdapter _dataBaseQueryService;

        public TriggerService(
            ISimpleMessageBoxService simpleMessageBoxService,
            IProjectWrapper projectWrapper,
            IActivityLoaderService activityLoaderService,
            ITriggerArgumentService triggerArgumentNamingService,
            IDesignerRepository designerRepository,
            IDispatcherService dispatcherService,
            DataBaseServerAdapter.Factory dataBaseQueryServiceFactory)
        {
            _simpleMessageBoxService = simpleMessageBoxService;
            _projectWrapper = projectWrapper;
            _activityLoaderService = activityLoaderService;
            _triggerArgumentService = triggerArgumentNamingService;
            _designerRepository = designerRepository;
            _dispatcherService = dispatcherService;

            _dataBaseQueryService = dataBaseQueryServiceFactory(false);
        }

        /// <summary>
        /// Returns false for a null type, for a type with no metadata or no tags, and otherwise
        /// true when any tag starts with TriggerActivityTagPrefix; comparing with true folds each
        /// missing piece into false.
        /// </summary>
        public bool IsTriggerActivity([AllowNull] Type type)
        {
            if (type is null)
            {
                return false;
            }

            var activityMetadata = _activityLoaderService.GetActivityMetadata(type);
            return activityMetadata?.Tags?.Any(t => t.StartsWith(TriggerActivityTagPrefix)) == true;
        }

        public bool HasTriggers(ModelItem root)
        {
            return GetWorkflowTriggersUsingDesigner(root).Any();
        }

        /// <summary>
        /// If the current main workflow has no triggers, any workflow may replace it; otherwise the
        /// candidate must also contain a trigger. Example: a main with a trigger and a candidate
        /// without one gives false, while both with triggers gives true.
        /// </summary>
        public async Task<bool> CanBeSetAsMain(string mainWorkflowFilePath, string workflowFilePath)
        {
            if (!await WorkflowHasTriggers(mainWorkflowFilePath))
            {
                return true;
            }

            return await WorkflowHasTriggers(workflowFilePath);
        }

        /// <summary>
        /// Both constraints pass for non-trigger activities. The designer root is read when a
        /// constraint runs, so later edits are seen. With a null designer the root is null, so the
        /// first constraint fails every trigger and the second passes.
        /// </summary>
        public IEnumerable<TriggerConstraint> GetTriggerConstraints(WorkflowDesigner designer)
        {
            yield return new TriggerConstraint
            {
                ErrorMessage = LocalizationResources.strings.Triggers_TriggerMustBeFirstActivityInWorkflow,
                Constraint = (Activity a) => !IsTriggerActivity(a.GetType()) || FirstActivityIsTrigger(designer?.Context?.Services?.GetService<ModelService>()?.Root)
            };
            yield return new TriggerConstraint
            {
                ErrorMessage = LocalizationResources.strings.Triggers_OnlyOneTriggerAllowed,
                Constraint = (Activity a) => !IsTriggerActivity(a.GetType()) || !HasMultipleTriggers(GetWorkflowTriggersUsingDesigner(designer?.Context?.Services?.GetService<ModelService>()?.Root).ToList())
            };
        }

        /// <summary>
        /// An addition is checked only when the changed item is or contains a trigger. A removal
        /// clears trigger arguments only once no trigger remains under the root. Any exception is
        /// traced and not rethrown.
        /// </summary>
        public void ValidateTriggers(ModelChangeInfo modelChangeInfo, string workflowFilePath, Action refresh)
        {
            try
            {
                if (ActivitiesAdded(modelChangeInfo))
                {
                    if (IsTriggerActivityChange(modelChangeInfo))
                    {
                        HandleAddingTriggers(modelChangeInfo, workflowFilePath, refresh);
                    }
                }
                else if (ActivitiesRemoved(modelChangeInfo) && IsTriggerActivityChange(modelChangeInfo))
                {
                    if (!GetWorkflowTriggersUsingDesigner(modelChangeInfo?.Value?.Root).Any())
                    {
                        _triggerArgumentService.RemoveTriggerArguments(modelChangeInfo?.Value, refresh);
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionMethods.Trace(e, "Unable to validate triggers");
            }
        }

        /// <summary>
        /// A collection add, or a property named Entry, Exit or Implementation set to a non-null
        /// value, counts as an addition. ActivitiesRemoved mirrors this with collection removal and
        /// null values, so a change to any other property is neither.
        /// </summary>
        private static bool ActivitiesAdded(ModelChangeInfo modelChangeInfo)
        {
            if (modelChangeInfo.ModelChangeType is ModelChangeType.CollectionItemAdded)
            {
                return true;
            }

            if (modelChangeInfo.ModelChangeType is ModelChangeType.PropertyChanged
                && modelChangeInfo.PropertyName is "Entry" or "Exit"
                && modelChangeInfo.Value is not null)
            {
                return true;
            }

            if (modelChangeInfo.ModelChangeType is ModelChangeType.PropertyChanged
                && modelChangeInfo.PropertyName is "Implementation"
                && modelChangeInfo.Value is not null)
            {
                return true;
            }

            return false;
        }

        private static bool ActivitiesRemoved(ModelChangeInfo modelChangeInfo)
        {
            if (modelChangeInfo.ModelChangeType is ModelChangeType.CollectionItemRemoved)
            {
                return true;
            }

            if (modelChangeInfo.ModelChangeType is ModelChangeType.PropertyChanged
                && modelChangeInfo.PropertyName is "Entry" or "Exit"
                && modelChangeInfo.Value is null)
            {
                return true;
            }

            if (modelChangeInfo.ModelChangeType is ModelChangeType.PropertyChanged
                && modelChangeInfo.PropertyName is "Implementation"
                && modelChangeInfo.Value is null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rules run in order and stop at the first failure, which undoes the add and shows that
        /// rule's message: not in a library project, only in the main or an entry-point workflow,
        /// at most one trigger, and no Flowchart or StateMachine ancestor. The trigger list is read
        /// after the change, so it already includes the new item. When all rules pass, the first
        /// trigger found goes to the argument service.
        /// </summary>
        private void HandleAddingTriggers(ModelChangeInfo modelChangeInfo, string workflowFilePath, Action refresh)
        {
            if (IsLibraryProject())
            {
                UndoAddOperation(modelChangeInfo, workflowFilePath, LocalizationResources.strings.Triggers_NotAllowedInLibrary);
                return;
            }
            
            if (!IsMainOrEntryPointWorkflow(workflowFilePath))
            {
                UndoAddOperation(modelChangeInfo, workflowFilePath, LocalizationResources.strings.Triggers_OnlyAllowedInMainOrEntrypointWorkflow);
                return;
            }

            var triggers = GetWorkflowTriggersUsingDesigner(modelChangeInfo.Value.Root).ToList();
            if (HasMultipleTriggers(triggers))
            {
                UndoAddOperation(modelChangeInfo, workflowFilePath, LocalizationResources.strings.Triggers_WorkflowAlreadyContainsTrigger);
                return;
            }

            if (IsInsideFlowchartOrStateMachine(modelChangeInfo))
            {
                UndoAddOperation(modelChangeInfo, workflowFilePath, LocalizationResources.strings.Triggers_AllowedOnlyInSequence);
                return;
            }

            _triggerArgumentService.AddTriggerArguments(triggers.FirstOrDefault(), refresh);
        }

        /// <summary>
        /// Counts distinct hash codes, so the same ModelItem yielded twice counts once; two
        /// different triggers give a count of 2 and true.
        /// </summary>
        private static bool HasMultipleTriggers(List<ModelItem> triggers)
        {
            return triggers.Select(t => t.GetHashCode()).Distinct().Count() > 1;
        }

        /// <summary>
        /// Only the first three items, in the order GetAllActivities yields them, are checked:
        /// ActivityBuilder, then Sequence, then a trigger. Fewer than three items, or other types
        /// at those positions, give false.
        /// </summary>
        private bool FirstActivityIsTrigger(ModelItem root)
        {
            if (root is null)
            {
                return false;
            }

            var descendants = root.GetAllActivities().ToList();
            if (descendants.Count < 3)
            {
                return false;
            }

            if (descendants[0].ItemType == typeof(ActivityBuilder)
                && descendants[1].ItemType == typeof(System.Activities.Statements.Sequence)
                && IsTriggerActivity(descendants[2].ItemType))
            {
                return true;
            }

            return false;
        }

        private static bool IsInsideFlowchartOrStateMachine(ModelChangeInfo modelChangeInfo)
        {
            for (var parent = modelChangeInfo.Value.Parent; parent is not null; parent = parent.Parent)
            {
                if (parent.IsFlowchart() || parent.IsStateMachine())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A container holding a trigger anywhere inside it also counts, so adding or removing that
        /// container is validated like the trigger itself.
        /// </summary>
        private bool IsTriggerActivityChange(ModelChangeInfo modelChangeInfo)
        {
            return IsTriggerActivity(modelChangeInfo.Value?.ItemType) || IsContainerWithTriggerActivity(modelChangeInfo.Value);
        }

        /// <summary>
        /// The designer is looked up now, but the undo runs later on the dispatcher at
        /// ApplicationIdle priority. Focus and selection then move to the item's parent, or to the
        /// root when there is no parent, before the warning appears.
        /// </summary>
        private void UndoAddOperation(ModelChangeInfo modelChangeInfo, string workflowFilePath, string messageBoxMessage)
        {
            IWorkflowDesigner designer = _designerRepository.GetDesignerByFilePath(workflowFilePath);
            _dispatcherService.BeginInvoke(() =>
            {
                var undoEngine = modelChangeInfo?.Value?.Root?.GetEditingContext().Services.GetService<UndoEngine>();
                undoEngine?.Undo();

                var modelItem = modelChangeInfo?.Value?.Parent ?? modelChangeInfo?.Value?.Root;
                if (modelItem is not null)
                {
                    modelItem.Focus();
                    Selection.SelectOnly(modelItem.GetEditingContext(), modelItem);
                }

                _simpleMessageBoxService.Show(messageBoxMessage, null, MessageBoxImage.Warning);
                // Only when the undo stack is empty after the revert does the designer raise its
                // workflow-changed event with false.
                if (undoEngine is not null
                    && !undoEngine.GetUndoActions().Any())
                {
                    designer.RaiseWorkflowChangedEvent(false);
                }
            }, System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Blocks the calling thread until a thread-pool task returns the entry-point list, then
        /// looks up this exact path string with Contains.
        /// </summary>
        private bool IsMainOrEntryPointWorkflow(string workflowFilePath)
        {
            return Task.Run(() => _projectWrapper.GetEntryPointWorkflows()).Result.Contains(workflowFilePath);
        }

        private bool IsLibraryProject()
        {
            return _projectWrapper.GetOutputType() == UiPath.Project.ProjectData.OutputType.Library;
        }

        private IEnumerable<ModelItem> GetWorkflowTriggersUsingDesigner(ModelItem root)
        {
            return root?.GetAllActivities().Where(i => IsTriggerActivity(i?.ItemType)) ??
                   Enumerable.Empty<ModelItem>();
        }

        /// <summary>
        /// Used when no designer is open for the file; node type names are resolved with
        /// Type.GetType, and a name that does not resolve gives null and so is not a trigger. Any
        /// exception is traced and treated as no triggers.
        /// </summary>
        private async Task<IEnumerable<IActivityModel>> GetWorkflowTriggersUsingDatabase(string workflowFilePath)
        {
            try
            {
                var (success, workflowModels) = await _dataBaseQueryService.TryGetWorkflowModels(new[] { workflowFilePath }, CancellationToken.None);
                if (success)
                {
                    return Enumerable.Empty<IActivityModel>();
                }

                var workflow = workflowModels.SingleOrDefault();
                return workflow?.Root?.Traverse(n => n.Children, n => IsTriggerActivity(Type.GetType(n.Type))) ??
                       Enumerable.Empty<IActivityModel>();
            }
            catch (Exception e)
            {
                ExceptionMethods.Trace(e);
                return Enumerable.Empty<IActivityModel>();
            }
        }

        private async Task<bool> WorkflowHasTriggers(string workflowFilePath)
        {
            IWorkflowDesigner designer = _designerRepository.GetDesignerByFilePath(workflowFilePath);
            return designer is not null
                ? GetWorkflowTriggersUsingDesigner(designer.GetRootModelItem()).Any()
                : (await GetWorkflowTriggersUsingDatabase(workflowFilePath)).Any();
        }

        private bool IsContainerWithTriggerActivity(ModelItem item) => item?.GetAllActivities().Any(i => IsTriggerActivity(i?.ItemType)) == true;
    }
}
