namespace UiPath.TestManagementHub.Jira.Connector.Services
{
    /// <summary>
    /// Factory to create a connector instance.
    /// </summary>
    public interface IJiraConnectorFactory
    {
        /// <summary>
        /// Create a jira connector instance.
        /// </summary>
        /// <returns></returns>
        JiraConnectorBase Get();
    }
}
