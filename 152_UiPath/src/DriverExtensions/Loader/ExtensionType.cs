namespace UiPath.DriverExtensions.Loader
{
    /// <summary>
    /// The possible extensions / driver types to check / install.
    /// </summary>
    public enum ExtensionType
    {
        /// <summary>
        /// Names are converted to the library's enum by name, so renaming a member breaks that
        /// mapping.
        /// </summary>
        Chrome,
        Firefox,
        Edge,
        Java,
        Silverlight,
        CitrixClient,
        RdpClient,
        VMwareClient,
        AmazonWorkspacesClient,
        Citrix,
        Vdi,
        JavaAccessBridge,
        Excel,
    }
}
