namespace UiPath.Models;

/// <summary>
/// The job as the executor receives it (see <see cref="ChildExecutorMessage"/>).
/// </summary>
public class ExecutorJobModel
{
}
