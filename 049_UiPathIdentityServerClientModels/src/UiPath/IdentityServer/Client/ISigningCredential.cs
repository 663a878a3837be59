namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// SigningCredential operations.
    /// </summary>
    public partial interface ISigningCredential
    {
    }
}
