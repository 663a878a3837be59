namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// UserOrgs operations.
    /// </summary>
    public partial interface IUserOrgs
    {
    }
}
