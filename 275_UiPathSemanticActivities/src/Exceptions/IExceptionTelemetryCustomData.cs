namespace UiPath.Semantic.Activities.Exceptions;

/// <summary>
/// Provides a method to get custom data for telemetry reporting if an exception occured.
/// </summary>
internal interface IExceptionTelemetryCustomData
{
    /// <summary>
    /// Returns the reportable custom data.
    /// </summary>
    string GetCustomData();
}

/// <summary>
/// Names the step of DOM extraction in which no elements were found.
/// </summary>
internal enum DOMNoElementsDetectedStep
{
    JsScript,
    MultiFind
}
