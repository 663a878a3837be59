namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// Setting operations.
    /// </summary>
    public partial interface ISetting
    {
    }
}
