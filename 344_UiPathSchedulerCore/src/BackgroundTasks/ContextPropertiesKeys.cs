/*
 * String keys for entries in a task's context properties, such as tracing identifiers.
 */
namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public static class ContextPropertiesKeys
    {
        public const string TraceId = "TraceId";
        public const string SpanId = "SpanId";
        public const string CompletingSuccessful = "System.CompletingSuccessful";
    }
}
