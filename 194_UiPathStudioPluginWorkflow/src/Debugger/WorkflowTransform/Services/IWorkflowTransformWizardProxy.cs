/*
 * Gives a transform wizard, typed by its transform service, one save-all call that yields a bool
 * through an AppDomainAwaitable.
 */
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Voyager.Services;

namespace UiPath.Studio.Plugin.Workflow.Debugger.WorkflowTransform.Services
{
    public interface IWorkflowTransformWizardProxy<TTransform> where TTransform : IWorkflowTransformService
    {
        AppDomainAwaitable<bool> SaveAllAsync();
    }
}
