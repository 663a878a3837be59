namespace UiPath.Studio.Shared.Service_Pipeline
{
    public class TaskCompletionSourceUtils : ITaskCompletionSourceUtils
    {
    }
}
