using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling
{
    public static class ServiceRegistry
    {
        /// <summary>
        /// The designer's behaviours that the workflow domain hands out: the hidden sequences kept from
        /// being deleted and the activities-with-outputs behaviours that can be turned off. Each reads
        /// the profile and the settings that decide whether it acts.
        /// </summary>
        public static void RegisterInWorkflowDomain(IServiceLocator serviceLocator, IProfile profile)
        {
            serviceLocator.RegisterType<IPreventDeleteHiddenSequenceBehavior, PreventDeleteHiddenSequenceBehavior>();
            serviceLocator.RegisterType<IClearActivityOutputExpressionOnPasteActivityBehavior, ClearActivityOutputExpressionOnPasteActivityBehavior>();
            serviceLocator.RegisterType<IRemoveLinkedActivityOutputVariableOnDeleteActivityBehavior, RemoveLinkedActivityOutputVariableOnDeleteActivityBehavior>();
            serviceLocator.RegisterType<IRemoveLinkedActivityOutputVariableOnOutputPropertyChangeBehavior, RemoveLinkedActivityOutputVariableOnOutputPropertyChangeBehavior>();
        }
    }
}
