namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Rule operations.
    /// </summary>
    public partial interface IRule
    {
    }
}
