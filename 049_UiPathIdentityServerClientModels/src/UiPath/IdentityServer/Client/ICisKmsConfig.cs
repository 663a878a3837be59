namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// CisKmsConfig operations.
    /// </summary>
    public partial interface ICisKmsConfig
    {
    }
}
