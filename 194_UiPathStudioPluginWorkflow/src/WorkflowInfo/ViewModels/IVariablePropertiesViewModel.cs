/*
 * View model contract that raises property change notifications and is initialized with a model
 * item.
 */
using System.Activities.Presentation.Model;
using System.ComponentModel;

namespace UiPath.Studio.Plugin.Workflow.WorkflowInfo.ViewModels
{
    internal interface IVariablePropertiesViewModel : INotifyPropertyChanged
    {
        void Initialize(ModelItem modelItem);
    }
}
