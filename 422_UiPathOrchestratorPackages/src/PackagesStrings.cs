namespace UiPath.Orchestrator.Packages
{
    /// <summary>
    /// The server addresses, relative to its root, that clients publish the tenant's processes and
    /// libraries to.
    /// </summary>
    public static class PackagesStrings
    {
        public const string ProcessesPublishUrl = "odata/Processes/UploadPackage";

        public const string LibrariesPublishUrl = "odata/Libraries/UploadPackage";
    }
}
