namespace UiPath.Orchestrator.Core.Interfaces
{
    /// <summary>
    /// Gives the key of the partition (account or tenant) that the current call works in.
    /// </summary>
    public interface IPartitionService
    {
        string GetMasterPartitionKey();
    }
}
