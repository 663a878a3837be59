namespace UiPath.Studio.Governance.Services.Interfaces
{
    /// <summary>
    /// The server's policy and its local cache file.
    /// </summary>
    public interface IRoboticsOpsGovernanceSourceResolver
    {
        void Cache(string json);

        void ClearCache();

        string GetConfigJson();

        string GetConfigJsonFromCache();
    }
}
