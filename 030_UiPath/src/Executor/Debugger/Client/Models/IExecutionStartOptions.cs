namespace UiPath.Executor.Debugger.Client.Models
{
    /// <summary>The start options that a project setup reads: the job and where its project is stored.</summary>
    public interface IExecutionStartOptions
    {
        Guid MasterJobId { get; }

        ProjectStorage ProjectStorage { get; }
    }
}
