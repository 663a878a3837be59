/*
 * Assembles the designer behaviors used by the business designer and hands them to the
 * DefaultDesignerConfiguration base through three overridden lists. One list holds behaviors run
 * at designer initialization; the other two hold behaviors attached to the model service's
 * ModelChanged event, before and after the change. Most behaviors are built once in the
 * constructor from the injected services. Three are wrapped in Lazy, so they are built only when
 * the pre-change list is first enumerated, and every later pass returns the same instance. Dispose
 * releases the root-delete guard so its command handler comes off the designer.
 */
using System;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Interfaces;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Wrappers;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Business
{
    internal class BusinessDesignerConfiguration : DefaultDesignerConfiguration
    {
        private readonly IProfile _profile;
        private bool _disposed;
        private readonly PreventRootSequenceDeleteBehavior _preventRootDeleteBehavior;
        private readonly RootSelectionBehavior _rootSelectionBehavior;

        /// <summary>
        /// Lazy delays building these behaviors, and capturing their services, until
        /// Pre_ModelService_ModelChanged_Behaviors first reads Value. Lazy then caches the
        /// instance, so every later enumeration yields the same object.
        /// </summary>
        private readonly Lazy<SyncCardWithVariableBehavior> _syncCardWithVariableBehavior;
        private readonly Lazy<DynamicExpressionBehavior> _dynamicExpressionExpanderBehavior;
        private readonly Lazy<SetPropertyValuesBasedOnContextBehavior> _setPropertyValuesBasedOnContextBehavior;
        private readonly HideDesignerHeaderMesssageBehavior _hideDesignerHeaderMesssageBehavior;
        private readonly AddSequenceToCommonActivitiesBehavior _addSequenceToCommonActivitiesBehavior;
        private readonly PreventSelectionOfInvisibleActivitiesBehavior _preventSelectionOfInvisibleActivitiesBehavior;
        private readonly UpdateLineNumbersBehavior _updateLineNumbersBehavior;
        private readonly InitializeLineNumbersBehavior _initializeLineNumbersBehavior;

        public BusinessDesignerConfiguration(IProfile profile,
            IBusinessExtensionsService businessExtensionsService,
            RequestAddActivitySearchBehavior requestAddActivityService,
            IDesignTimeExpressionExpanderService expanderService,
            IDispatcherService dispatcherService,
            IDesignerConfigurationBehaviorRepository behaviorRepository,
            HideDesignerHeaderMesssageBehavior hideDesignerHeaderMesssageBehavior,
            ITimerFactory timerFactory) : base(requestAddActivityService, behaviorRepository, dispatcherService)
        {
            _profile = profile;
            _hideDesignerHeaderMesssageBehavior = hideDesignerHeaderMesssageBehavior;

            _syncCardWithVariableBehavior = new Lazy<SyncCardWithVariableBehavior>(() =>
               new SyncCardWithVariableBehavior(businessExtensionsService, dispatcherService));
            _preventRootDeleteBehavior = new PreventRootSequenceDeleteBehavior();
            _rootSelectionBehavior = new RootSelectionBehavior();
            _addSequenceToCommonActivitiesBehavior = new AddSequenceToCommonActivitiesBehavior();
            _preventSelectionOfInvisibleActivitiesBehavior = new PreventSelectionOfInvisibleActivitiesBehavior();
            // The expander behavior gets its own VisualBasicExpressionTokenizer, which it uses to
            // pull string literals out of VB expressions before expanding them.
            _dynamicExpressionExpanderBehavior = new Lazy<DynamicExpressionBehavior>(() => new DynamicExpressionBehavior(expanderService, new VisualBasicExpressionTokenizer()));
            _setPropertyValuesBasedOnContextBehavior = new Lazy<SetPropertyValuesBasedOnContextBehavior>(() => new SetPropertyValuesBasedOnContextBehavior());
            _updateLineNumbersBehavior = new UpdateLineNumbersBehavior(dispatcherService, timerFactory);
            _initializeLineNumbersBehavior = new InitializeLineNumbersBehavior(dispatcherService);
        }

        /// <summary>
        /// Iterator getter that stores nothing: each enumeration yields the same four fields in
        /// this order, so root-delete protection and root selection come before line-number setup.
        /// </summary>
        public override IEnumerable<IDesignerInitializationBehavior> DesignerInitialization_Behaviors
        {
            get
            {
                yield return _preventRootDeleteBehavior;
                yield return _rootSelectionBehavior;
                yield return _preventSelectionOfInvisibleActivitiesBehavior;
                yield return _initializeLineNumbersBehavior;
            }
        }

        /// <summary>
        /// Enumerating this list is what first constructs the three Lazy behaviors; the injected
        /// header behavior is yielded as it is.
        /// </summary>
        public override IEnumerable<ICustomDesignerBehavior<System.Activities.Presentation.Services.ModelChangedEventArgs>> Pre_ModelService_ModelChanged_Behaviors
        {
            get
            {
                yield return _syncCardWithVariableBehavior.Value;
                yield return _setPropertyValuesBasedOnContextBehavior.Value;
                yield return _dynamicExpressionExpanderBehavior.Value;
                yield return _hideDesignerHeaderMesssageBehavior;
            }
        }

        public override IEnumerable<ICustomDesignerBehavior<System.Activities.Presentation.Services.ModelChangedEventArgs>> Post_ModelService_ModelChanged_Behaviors
        {
            get
            {
                yield return _addSequenceToCommonActivitiesBehavior;
                yield return _updateLineNumbersBehavior;
            }
        }

        /// <summary>
        /// The _disposed guard makes repeat calls no-ops. The root-delete behavior is disposed only
        /// when disposing is true, which detaches its preview CanExecute handler from the designer
        /// owner. The base is disposed once, on the first call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            if (disposing)
            {
                _preventRootDeleteBehavior.Dispose();
            }
            _disposed = true;
            base.Dispose(disposing);
        }
    }
}
