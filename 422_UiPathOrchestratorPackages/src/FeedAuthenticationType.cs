namespace UiPath.Orchestrator.Packages
{
    /// <summary>
    /// How a package feed is authenticated to: not at all, with basic credentials (Basic, or
    /// BasicAuthentication as some feeds name it), with the robots' own key (secure deployment), with Windows
    /// credentials, or with an API key.
    /// </summary>
    public enum FeedAuthenticationType
    {
        None,
        Basic,
        SecureDeployment,
        WindowsAuthentication,
        ApiKey,
        BasicAuthentication,
    }
}
