/*
 * Designer behavior contract that combines the context service and custom behavior interfaces and
 * adds a Closed event carrying close arguments.
 */
using System;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling
{
    public interface IRequestAddActivitySearchBehavior : IDesignerContextServiceBehavior, ICustomDesignerBehavior<object>
    {
        event EventHandler<CloseEventArgs> Closed;
    }
}
