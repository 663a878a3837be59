/*
 * Carries per-process settings; the nullable fields stay null when unset, while AutoStartProcess
 * and AlwaysRunning default to false.
 */
using UiPath.Orchestrator.Core.Model;

namespace UiPath.Orchestrator.Application.Dto.Releases
{
    [ToPascalCase]
    public class ProcessSettingsDto
    {
        public bool? ErrorRecordingEnabled { get; set; }
        public int? Duration { get; set; }
        public int? Frequency { get; set; }
        public int? Quality { get; set; }
        public bool AutoStartProcess { get; set; }
        public bool AlwaysRunning { get; set; }
    }
}
