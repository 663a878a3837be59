namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// DirectoryConnection operations.
    /// </summary>
    public partial interface IDirectoryConnection
    {
    }
}
