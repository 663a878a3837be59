namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Group operations.
    /// </summary>
    public partial interface IGroup
    {
    }
}
