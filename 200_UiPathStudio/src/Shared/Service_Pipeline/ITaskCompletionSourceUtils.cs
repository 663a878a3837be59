namespace UiPath.Studio.Shared.Service_Pipeline
{
    /// <summary>Helpers over task completion sources for the service pipeline.</summary>
    public interface ITaskCompletionSourceUtils
    {
    }
}
