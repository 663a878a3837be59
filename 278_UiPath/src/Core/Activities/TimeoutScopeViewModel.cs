/*
 * Design-time properties of a timeout scope: a TimeSpan input and a string message input.
 */
using System;
using System.Activities.DesignViewModels;

namespace UiPath.Core.Activities
{
    internal class TimeoutScopeViewModel : DesignPropertiesViewModel
    {
        public DesignInArgument<TimeSpan> ThrowExceptionAfter { get; set; }

        public DesignInArgument<string> TimeoutMessage { get; set; }
    }
}
