/*
 * Telemetry category for the Orchestrator kind; Alpha is the default zero value.
 */
namespace UiPath.CommandLine.Core.Telemetry.Data.Enums;
public enum OrchestratorType
{
    Alpha,
    Staging,
    Cloud,
    OnPrem,
    Unknown,
}
