using System;
using System.Activities.Presentation;
using System.Activities.Statements;
using static UiPath.Studio.Plugin.Workflow.Components.ActivityDesigners.DesignerContent;

namespace UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.ActivityDesigners
{
    /// <summary>The plug-in's designer of a Delay: how long it waits.</summary>
    public class DelayDesigner : ActivityDesigner
    {
        public DelayDesigner()
        {
            Content = Stack(
                CreateLabel(LocalizationResources.strings.DelayDurationDisplayName),
                CreateArgumentBox(this, nameof(Delay.Duration), typeof(TimeSpan), "In", LocalizationResources.strings.Delay_DurationDescription));
        }
    }
}
