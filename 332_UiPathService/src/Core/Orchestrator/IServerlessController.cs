namespace UiPath.Service.Core.Orchestrator
{
    /// <summary>
    /// Told when a serverless job ends.
    /// </summary>
    public interface IServerlessController
    {
        Task NotifyJobEnded(Guid jobId);
    }
}
