namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Directory operations.
    /// </summary>
    public partial interface IDirectory
    {
    }
}
