namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// ApiResource operations.
    /// </summary>
    public partial interface IApiResourceOperations
    {
    }
}
