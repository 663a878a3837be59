namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// MessageTemplate operations.
    /// </summary>
    public partial interface IMessageTemplate
    {
    }
}
