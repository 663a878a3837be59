/*
 * Exposes a single Timer input argument to the activity designer.
 */
using System.Activities.DesignViewModels;

namespace UiPath.Core.Activities
{
    internal class StopTimerViewModel : DesignPropertiesViewModel
    {
        public DesignInArgument<Timer> Timer { get; set; }
    }
}
