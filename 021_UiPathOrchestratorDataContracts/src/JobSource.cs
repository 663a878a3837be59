namespace UiPath.Orchestrator.DataContracts;

/// <summary>
/// Whether a job was started by a user, a schedule (as part 452's JobSource) or the agent.
/// </summary>
public enum JobSource
{
    Manual,
    Schedule,
    Agent
}

/// <summary>
/// The kind of source that started a job; the same kinds as <see cref="JobSource"/>.
/// </summary>
public enum JobSourceType
{
    Manual,
    Schedule
}
