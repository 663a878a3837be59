using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Dto.Jobs
{
    /// <summary>
    /// What a request to start jobs of a process asks for: how the robots are chosen and, for a
    /// count of jobs, how many.
    /// </summary>
    public class StartProcessDto
    {
        public StartStrategy Strategy { get; set; }

        public int? JobsCount { get; set; }
    }
}
