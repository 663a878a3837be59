namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// RobotProperties operations.
    /// </summary>
    public partial interface IRobotProperties
    {
    }
}
