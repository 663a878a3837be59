/*
 * Moves a trigger's start to Clock.Now plus the given delay, for example five minutes from now. A
 * null delay returns the builder untouched.
 */
using System;
using Abp.Timing;
using Quartz;

namespace UiPath.Orchestrator.Scheduling.Extensions
{
    public static class TriggerBuilderExtensions
    {
        public static TriggerBuilder WithStartDelay(this TriggerBuilder triggerBuilder, TimeSpan? startDelay)
        {
            if (startDelay.HasValue)
            {
                triggerBuilder = triggerBuilder.StartAt(Clock.Now.Add(startDelay.Value));
            }

            return triggerBuilder;
        }
    }
}
