namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// The telemetry that the semantic activities send, as a host program that has its own telemetry service hands it
    /// in (the host's service extends this one).
    /// </summary>
    internal interface ISemanticTelemetryService : ITelemetryService
    {
    }
}
