namespace UiPath.TestManagementHub.XRay.Connector.XRayApi.Serialization.Post
{
    /// <summary>
    /// Execution results sent to Xray; a blank key lets Xray create a new test execution issue.
    /// </summary>
    public class ImportExecutionResults
    {
        public string TestExecutionKey { get; set; }
    }
}
