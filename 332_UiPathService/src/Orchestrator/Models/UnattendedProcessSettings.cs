/*
 * Error-recording options for unattended processes: enable flag, duration, frequency and quality.
 */
namespace UiPath.Service.Orchestrator.Models;

public class UnattendedProcessSettings
{
    public bool ErrorRecordingEnabled { get; set; }

    public int Duration { get; set; }

    public int Frequency { get; set; }

    public int Quality { get; set; }
}
