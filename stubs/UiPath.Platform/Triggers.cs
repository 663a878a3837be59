// Stand-in for the platform's trigger contracts: the activities package that holds the trigger
// activities registers a refactoring service with the service resolver, which builds the trigger
// scope, initializer and stop-listening activities and classifies activity types. None is
// registered here unless code does so.
using System.Activities;
using System.Collections.Generic;

namespace UiPath.Platform.Triggers
{
    /// <summary>An activity that carries a trigger id.</summary>
    public interface ITriggerIdentity
    {
        string TriggerId { get; }
    }

    /// <summary>How a trigger's handler is scheduled when an earlier one still runs.</summary>
    public enum TriggerActionSchedulingMode
    {
        Default,
        InterruptCurrent,
        Sequential,
        Concurrent
    }

    /// <summary>What a trigger scope is built from: its triggers, the handler they run, how the handler is scheduled.</summary>
    public class CreateTriggerScopeArgs
    {
        public TriggerActionSchedulingMode TriggerSchedulingMode { get; set; }

        public List<Activity> Triggers { get; set; }

        public ActivityDelegate Handler { get; set; }
    }

    public interface ITriggerRefactoring
    {
        /// <summary>"Trigger", "TriggerScope", "StopTriggers", "StartTriggers", "Break", or null for other activities.</summary>
        string GetActivityType(System.Type activityType);

        /// <summary>The type of the event arguments that a trigger activity of this type hands to its handler.</summary>
        System.Type GetTriggerArgsTypeFromActivity(System.Type triggerActivityType);

        TriggerActionSchedulingMode GetTriggerMode(Activity triggerActivity);

        Activity CreateTriggerScopeActivity(CreateTriggerScopeArgs args);

        Activity CreateInitializerActivity();
    }

    public interface ITriggerRefactoring2 : ITriggerRefactoring
    {
        Activity CreateListenForStopTriggersActivity();
    }
}
