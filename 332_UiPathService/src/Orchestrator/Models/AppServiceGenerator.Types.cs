/*
 * Enumerates video recording modes: none, failed only, or all.
 */
using UiPath.Models;

namespace UiPath.Service.Orchestrator.Models;

public enum VideoRecordingType
{
    None,
    Failed,
    All
}
