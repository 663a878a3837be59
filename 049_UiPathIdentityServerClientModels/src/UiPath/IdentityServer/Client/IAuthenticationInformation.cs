namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// AuthenticationInformation operations.
    /// </summary>
    public partial interface IAuthenticationInformation
    {
    }
}
