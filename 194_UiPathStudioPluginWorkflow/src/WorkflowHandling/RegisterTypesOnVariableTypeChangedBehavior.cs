/*
 * When a variable is added to a collection in the designer model, registers the variable's type
 * argument with the designer owner. The registration is queued on the dispatcher, and exceptions
 * raised during the check or the scheduling are traced instead of thrown.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Services;
using UiPath.Shared;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling
{
    class RegisterTypesOnVariableTypeChangedBehavior : ModelService_ModelChangedBehavior
    {
        private readonly IDispatcherService _dispatcherService;

        public RegisterTypesOnVariableTypeChangedBehavior(IDispatcherService dispatcherService)
        {
            _dispatcherService = dispatcherService;
        }

        public override void Execute(IDesignerOwner designerOwner, ModelChangedEventArgs contextObject)
        {
            try
            {
                var modelChangeInfo = contextObject?.ModelChangeInfo;
                // If the arguments or the change info are null, the comparison is not equal to
                // CollectionItemAdded, so the method returns early.
                if (modelChangeInfo?.ModelChangeType != ModelChangeType.CollectionItemAdded ||
                    !modelChangeInfo.Value.IsVariable())
                {
                    return;
                }

                // BeginInvoke queues the registration to run later instead of inside the change
                // notification; exceptions thrown inside the delegate are not caught by this try
                // block.
                _dispatcherService.BeginInvoke(() =>
                {
                    designerOwner.RegisterTypes(new[] { GetVariableUnderlyingType(modelChangeInfo.Value.ItemType) });
                });
            }
            catch (Exception e)
            {
                e.Trace();
            }
        }

        /// <summary>
        /// Variable&lt;int&gt; gives typeof(int); any other type gives null, and that null is
        /// passed on inside the array unchanged.
        /// </summary>
        private static Type GetVariableUnderlyingType(Type variableType)
        {
            if (!variableType.IsGenericType ||
                variableType.GetGenericTypeDefinition() != typeof(Variable<>))
            {
                return null;
            }

            return variableType.GenericTypeArguments[0];
        }
    }
}
