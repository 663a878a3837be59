namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Organization operations.
    /// </summary>
    public partial interface IOrganization
    {
    }
}
