using System;
using System.Activities.Presentation.Services;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling
{
    /// <summary>
    /// The behaviours that a designer runs: those of its context services and of its initialization
    /// after each load, and those before and after each change of its model.
    /// </summary>
    public interface IDesignerConfiguration : IDisposable
    {
        IEnumerable<IDesignerContextServiceBehavior> DesignerContextService_Behaviors { get; }

        IEnumerable<IDesignerInitializationBehavior> DesignerInitialization_Behaviors { get; }

        IEnumerable<ICustomDesignerBehavior<ModelChangedEventArgs>> Pre_ModelService_ModelChanged_Behaviors { get; }

        IEnumerable<ICustomDesignerBehavior<ModelChangedEventArgs>> Post_ModelService_ModelChanged_Behaviors { get; }
    }
}
