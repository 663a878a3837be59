/*
 * View model contract that raises property change notifications and is initialized with a model
 * item and a list of argument information.
 */
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.ComponentModel;
using UiPath.StudioCommon.ActivitiesMetadata;

namespace UiPath.Studio.Plugin.Workflow.WorkflowInfo.ViewModels
{
    internal interface IArgumentPropertiesViewModel : INotifyPropertyChanged
    {
        void Initialize(ModelItem modelItem, List<ArgumentInformation> arguments);
    }
}
