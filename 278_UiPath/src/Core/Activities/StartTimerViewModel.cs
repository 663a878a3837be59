/*
 * Exposes a single Timer output argument to the activity designer.
 */
using System.Activities.DesignViewModels;

namespace UiPath.Core.Activities
{
    internal class StartTimerViewModel : DesignPropertiesViewModel
    {
        public DesignOutArgument<Timer> Timer { get; set; }
    }
}
