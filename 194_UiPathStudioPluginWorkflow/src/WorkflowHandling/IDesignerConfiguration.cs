using System;
using System.Activities.Presentation.Services;
using System.Collections.Generic;
using System.Windows;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling
{
    /// <summary>
    /// The behaviours that a designer runs: those of its context services and of its initialization
    /// after each load, those before and after each change of its model, and those of a drag and drop on it.
    /// </summary>
    public interface IDesignerConfiguration : IDisposable
    {
        IEnumerable<IDesignerContextServiceBehavior> DesignerContextService_Behaviors { get; }

        IEnumerable<IDesignerInitializationBehavior> DesignerInitialization_Behaviors { get; }

        IEnumerable<ICustomDesignerBehavior<ModelChangedEventArgs>> Pre_ModelService_ModelChanged_Behaviors { get; }

        IEnumerable<ICustomDesignerBehavior<ModelChangedEventArgs>> Post_ModelService_ModelChanged_Behaviors { get; }

        /// <summary>The behaviours run when something is dropped on the designer.</summary>
        IEnumerable<ICustomDesignerBehavior<DragEventArgs>> WorkflowDesigner_DropBehaviors { get; }

        /// <summary>The behaviours run when a drag enters the designer.</summary>
        IEnumerable<ICustomDesignerBehavior<DragEventArgs>> WorkflowDesigner_DragEnterBehaviors { get; }
    }
}
