namespace UiPath.TestManagementHub.XRay.Connector.XRayApi.Serialization.Get
{
    /// <summary>
    /// The Xray test execution issue that an import of execution results went to.
    /// </summary>
    public class TestExecIssue
    {
        public string Id { get; set; }

        public string Key { get; set; }
    }
}
