namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// RobotAccount operations.
    /// </summary>
    public partial interface IRobotAccount
    {
    }
}
