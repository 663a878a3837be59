namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// AuthenticationSetting operations.
    /// </summary>
    public partial interface IAuthenticationSetting
    {
    }
}
