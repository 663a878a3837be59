/*
 * Key names for trace and span ids; each constant equals its own name.
 */
namespace UiPath.Scheduler.Core.Model;

public static class ContextPropertiesKeys
{
    public const string TraceId = nameof(TraceId);
    public const string SpanId = nameof(SpanId);
}
