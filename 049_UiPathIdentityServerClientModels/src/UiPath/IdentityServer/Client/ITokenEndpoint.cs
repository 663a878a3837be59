namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// TokenEndpoint operations.
    /// </summary>
    public partial interface ITokenEndpoint
    {
    }
}
