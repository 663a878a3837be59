using System.Activities.DesignViewModels;

namespace UiPath.Core.Activities;

internal class ResetTimerViewModel : DesignPropertiesViewModel
{
    public DesignInArgument<Timer> Timer { get; set; }
}
