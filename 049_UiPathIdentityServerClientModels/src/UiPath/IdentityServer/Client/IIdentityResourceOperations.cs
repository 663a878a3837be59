namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// IdentityResource operations.
    /// </summary>
    public partial interface IIdentityResourceOperations
    {
    }
}
