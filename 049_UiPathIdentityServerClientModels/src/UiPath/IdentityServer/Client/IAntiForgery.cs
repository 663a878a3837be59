namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// AntiForgery operations.
    /// </summary>
    public partial interface IAntiForgery
    {
    }
}
