namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// Lets integration tests wait until the studio is idle: each part that starts work locks
    /// under its name, and unlocks when it ends.
    /// </summary>
    public interface IIntegrationTestSyncService
    {
        void Lock(string owner);

        void Unlock(string owner);
    }
}
