namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// CheckSession operations.
    /// </summary>
    public partial interface ICheckSession
    {
    }
}
