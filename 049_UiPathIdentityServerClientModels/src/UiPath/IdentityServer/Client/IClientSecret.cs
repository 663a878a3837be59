namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// ClientSecret operations.
    /// </summary>
    public partial interface IClientSecret
    {
    }
}
