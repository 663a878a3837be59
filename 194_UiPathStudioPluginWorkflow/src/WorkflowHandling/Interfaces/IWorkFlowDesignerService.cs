/*
 * Contract for a disposable service that reports its Type; the nested Factory delegate builds one
 * from a given workflow designer.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Interfaces
{
    public interface IWorkflowDesignerService : IDisposable
    {
        Type ServiceType { get; }

        public delegate IWorkflowDesignerService Factory(IWorkflowDesigner designer);
    }
}
