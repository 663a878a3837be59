using UiPath.Activities.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    /// <summary>
    /// What the workflow domain's designer tells the activity designers (published through the contracts'
    /// registry when the host is set up): the designer's information.
    /// </summary>
    public class WorkflowDesignerContract : IWorkflowDesignerContract
    {
        public WorkflowDesignerContract(IWorkflowDesignerInfo info)
        {
            Info = info;
        }

        public IWorkflowDesignerInfo Info { get; }
    }
}
