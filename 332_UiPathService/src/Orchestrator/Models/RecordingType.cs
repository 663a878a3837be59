/*
 * Three recording modes, None, Failed and All, used by VideoRecordingSettings.
 */
namespace UiPath.Service.Orchestrator.Models
{
    public enum RecordingType
    {
        None,
        Failed,
        All
    }
}
