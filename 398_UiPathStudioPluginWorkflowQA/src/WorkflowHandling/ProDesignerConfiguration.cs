/*
 * Designer configuration that adds one OverrideReadOnlyStateBehavior instance to both the designer
 * initialization behaviors and the post-model-changed behaviors. Sharing that instance between the
 * two lists lets the model-change handler use the editable set and override flag that
 * initialization set up.
 */
using System.Collections.Generic;
using System.Activities.Presentation.Services;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.QA.WorkflowHandling
{
    internal class ProDesignerConfiguration : DefaultDesignerConfiguration
    {
        private readonly OverrideReadOnlyStateBehavior _overrideReadOnlyStateBehavior;

        public ProDesignerConfiguration(
            RequestAddActivitySearchBehavior requestAddActivitySearchBehavior,
            IDesignerConfigurationBehaviorRepository behaviorRepository,
            IEditableActivitiesFilter editableActivitiesFilter,
            IActivityMockingSyncService mockingSyncService,
            IDispatcherService dispatcherService)
            : base(requestAddActivitySearchBehavior, behaviorRepository, dispatcherService)
        {
            _overrideReadOnlyStateBehavior = new OverrideReadOnlyStateBehavior(editableActivitiesFilter, mockingSyncService);
        }

        public override IEnumerable<IDesignerInitializationBehavior> DesignerInitialization_Behaviors => Add(base.DesignerInitialization_Behaviors, _overrideReadOnlyStateBehavior);

        public override IEnumerable<ICustomDesignerBehavior<ModelChangedEventArgs>> Post_ModelService_ModelChanged_Behaviors => Add(base.Post_ModelService_ModelChanged_Behaviors, _overrideReadOnlyStateBehavior);

        /// <summary>
        /// Yields the base items in their order and then the extra item last; because it is lazy,
        /// the base list is read again on each enumeration.
        /// </summary>
        private IEnumerable<T> Add<T>(IEnumerable<T> list, T item)
        {
            foreach (var l in list)
                yield return l;

            yield return item;
        }
    }
}
