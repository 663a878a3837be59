/*
 * Keeps mock files in step with the workflows they mock, and gives the designer mocking actions.
 * All mocking work goes through the injected mock-activity service, and its OnSurroundWithMock
 * hook decides whether mocking is possible at all. A sync loads the mock and reads its mocked
 * activities, namespaces, assembly references and arguments. It then reloads the workflow, wraps
 * the matching activities with those mocks, merges the rest in, and saves the result over the mock
 * path. IsMock questions are passed to a proxy, which stays unset until Connect is called.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Activities.Presentation.ViewState;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Linq;
using UiPath.Shared;
using UiPath.Studio.Activities.Api.Mocking;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.WorkflowHandling;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.QA.Mocking.Services
{
    internal class ActivityMockingService : MarshalByRefServiceBase, IActivityMockingService, IMockingService, IActivityMockingSyncService, IDuplexService<IActivityMockingSyncService>
    {
        private readonly IWorkflowXamlReader _xamlReader;
        private readonly IWorkflowXamlWriter _xamlWriter;
        private readonly IMockActivityService _mockActivityService;

        /// <summary>
        /// Counterpart set by Connect; until it is set, IsMock answers false.
        /// </summary>
        private IActivityMockingSyncService _proxy;

        public ActivityMockingService(IWorkflowXamlReader xamlReader, IWorkflowXamlWriter xamlWriter, IMockActivityService mockActivityService, IEditableActivitiesFilter editableActivityFilter)
        {
            _xamlReader = xamlReader;
            _xamlWriter = xamlWriter;
            _mockActivityService = mockActivityService;
            // The mock activity type is registered as editable only when the mock service exposes
            // one and a filter was supplied.
            if (_mockActivityService?.MockActivityType != null && editableActivityFilter != null)
            {
                editableActivityFilter.RegisterEditableActivity(_mockActivityService.MockActivityType);
            }
        }

        public bool CanMock()
        {
            // Mocking is available only when the mock service exists and has a surround handler
            // attached; SurroundWithMock and both sync methods return early otherwise.
            return _mockActivityService?.OnSurroundWithMock != null;
        }

        public void SurroundWithMock(ModelItem modelItem, Activity mock = null)
        {
            if (modelItem != null && CanMock())
            {
                _mockActivityService.OnSurroundWithMock(modelItem, mock);
            }
        }

        public IDictionary<string, Activity> GetMockedActivities(string mockPath)
        {
            // A null or empty path yields an empty read-only dictionary, and no file is loaded.
            if (string.IsNullOrEmpty(mockPath))
            {
                return ImmutableDictionary<string, Activity>.Empty;
            }

            var activityBuilder = _xamlReader.LoadFromFile(mockPath);
            return GetMockedActivities(activityBuilder);
        }

        public IDictionary<string, Activity> GetMockedActivities(ActivityBuilder activityBuilder)
        {
            if (activityBuilder?.Implementation == null)
            {
                return ImmutableDictionary<string, Activity>.Empty;
            }

            // A builder without an implementation gives an empty result; otherwise the service's
            // info hook maps ref ids to mocked activities, and a missing hook makes this return
            // null.
            return _mockActivityService.OnGetMockActivityInfo?.Invoke(activityBuilder.Implementation);
        }

        /// <summary>
        /// Ensure that all mocks associated with the given workflow are synchronized with the workflow.
        /// </summary>
        /// <param name="workflowPath">The workflow path</param>
        /// <param name="mockPaths">The list of available mock paths</param>
        public void SyncAllMocksForWorkflow(string workflowPath, IEnumerable<string> mockPaths)
        {
            if (!CanMock())
            {
                return;
            }

            // Mock paths are synced one after another in enumeration order, and an exception from
            // one file stops the rest.
            foreach (var mockPath in mockPaths)
            {
                SyncMockWithWorkflow(workflowPath, mockPath);
            }
        }

        public void SyncMockWithWorkflow(string workflowPath, string mockPath)
        {
            if (!CanMock())
            {
                return;
            }

            var originalMock = _xamlReader.LoadFromFile(mockPath);
            var originalNamespaces = TextExpression.GetNamespacesForImplementation(originalMock);
            var originalAssemblyReferences = TextExpression.GetReferencesForImplementation(originalMock);
            var originalArguments = originalMock.Properties;
            var mockActivities = GetMockedActivities(originalMock);

            var workflowBuilder = _xamlReader.LoadFromFile(workflowPath);

            // Activities are applied first, while the builder is still the workflow as loaded;
            // namespaces, references and arguments are merged on top, and the workflow's own
            // entries are kept where names clash.
            AddMockActivities(workflowBuilder, new Dictionary<string, Activity>(mockActivities));
            AddMockNamespaces(workflowBuilder, originalNamespaces);
            AddMockAssemblyReferences(workflowBuilder, originalAssemblyReferences);
            AddMockArguments(workflowBuilder, originalArguments);

            // The mock file is overwritten with the updated workflow builder, so it becomes the
            // current workflow plus its mocks and merged extras.
            _xamlWriter.SaveToFile(mockPath, workflowBuilder);
        }

        private void AddMockNamespaces(ActivityBuilder root, IList<string> originalNamespaces)
        {
            var currentNamespaces = TextExpression.GetNamespacesForImplementation(root);
            // Union keeps the workflow's namespaces first and appends the mock-only ones without
            // duplicates; for example, workflow [System, System.Linq] with mock [System, X] gives
            // [System, System.Linq, X].
            var resultNamespaces = currentNamespaces.Union(originalNamespaces).ToList();
            TextExpression.SetNamespacesForImplementation(root, resultNamespaces);
        }

        private void AddMockAssemblyReferences(ActivityBuilder root, IList<AssemblyReference> originalAssemblyReferences)
        {
            var resultAssemblyReferences = new List<AssemblyReference>(TextExpression.GetReferencesForImplementation(root));

            foreach (var originalReference in originalAssemblyReferences)
            {
                // References are matched on simple assembly name only, so a mock reference with
                // the same name but a different version is not added.
                if (!resultAssemblyReferences.Any(r => r.AssemblyName.Name == originalReference.AssemblyName.Name))
                {
                    resultAssemblyReferences.Add(originalReference);
                }
            }
            TextExpression.SetReferencesForImplementation(root, resultAssemblyReferences);
        }

        private void AddMockArguments(ActivityBuilder root, KeyedCollection<string, DynamicActivityProperty> originalArguments)
        {
            foreach (var argument in originalArguments)
            {
                // Arguments are matched by name; when the workflow already has an argument with
                // that name, it is kept and the mock's argument is dropped.
                if (!root.Properties.Contains(argument.Name))
                {
                    root.Properties.Add(argument);
                }
            }
        }

        private void AddMockActivities(ActivityBuilder root, Dictionary<string, Activity> mockActivities)
        {
            // A temporary editing context and model tree supply ModelItem wrappers over the
            // workflow implementation, which SurroundWithMock needs; the context is disposed once
            // all mocks are applied.
            using (var editingContext = new EditingContext())
            {
                var modelManager = new ModelTreeManager(editingContext);
                modelManager.Load(root.Implementation);

                var rootModelItem = modelManager.GetModelItem(root.Implementation, true);
                var modelItemsByRefId = GetModelItemFromRefId(rootModelItem, mockActivities.Keys);

                foreach (var modelItemByRefId in modelItemsByRefId)
                {
                    var matchingRefId = modelItemByRefId.Key;
                    var modelItem = modelItemByRefId.Value;
                    // Clear refIds from the activities to be injected since we are not supposed to de-serialize mocks
                    WorkflowViewState.SetIdRef(mockActivities[matchingRefId], "");
                    // Only activities whose ref id appears in both the workflow and the mock are
                    // wrapped; mock entries with no matching workflow activity are ignored.
                    SurroundWithMock(modelItem, mockActivities[matchingRefId]);
                }
            }
        }

        private Dictionary<string, ModelItem> GetModelItemFromRefId(ModelItem root, IEnumerable<string> refIds)
        {
            var matches = new Dictionary<string, ModelItem>();
            // Every activity known to the model service is scanned, not only the direct children
            // of the root.
            var modelItems = root.GetEditingContext().Services.GetService<ModelService>().GetActivities();
            foreach (var modelItem in modelItems)
            {
                var refId = WorkflowViewState.GetIdRef(modelItem.GetCurrentValue() as Activity);
                if (!string.IsNullOrEmpty(refId) && refIds.Contains(refId))
                {
                    // Add throws if two workflow activities share a ref id that is in the mock
                    // set.
                    matches.Add(refId, modelItem);
                }
            }

            return matches;
        }

        public bool IsMock(string filePath)
        {
            return _proxy?.IsMock(filePath) ?? false;
        }

        public void Connect(IActivityMockingSyncService proxy)
        {
            _proxy = proxy;
        }
    }
}
