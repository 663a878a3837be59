namespace UiPath.Studio.Plugin.Workflow.Telemetry.Constants;

/// <summary>Names used in the plug-in's telemetry events.</summary>
public static class ExtensionTelemetry
{
    /// <summary>The properties of an exception event: the plug-in's version, the stack and the exception's type.</summary>
    public enum StudioExceptionType
    {
        ExceptionAppVersion,
        ExceptionStack,
        ExceptionType
    }
}
