namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// ExternalApiResource operations.
    /// </summary>
    public partial interface IExternalApiResource
    {
    }
}
