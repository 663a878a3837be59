namespace UiPath.Models;

/// <summary>
/// The parameters of a process invoked in a child executor (see <see cref="ChildExecutorMessage"/>).
/// </summary>
public class InvokeProcessParameters
{
}
