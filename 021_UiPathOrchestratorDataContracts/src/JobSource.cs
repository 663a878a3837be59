namespace UiPath.Orchestrator.DataContracts;

/// <summary>
/// Whether a job was started by a user or by a schedule (as part 452's JobSource).
/// </summary>
public enum JobSource
{
    Manual,
    Schedule
}

/// <summary>
/// The kind of source that started a job; the same kinds as <see cref="JobSource"/>.
/// </summary>
public enum JobSourceType
{
    Manual,
    Schedule
}
