using System.Activities.DesignViewModels;

namespace UiPath.Core.Activities;

internal class ResumeTimerViewModel : DesignPropertiesViewModel
{
    public DesignInArgument<Timer> Timer { get; set; }
}
