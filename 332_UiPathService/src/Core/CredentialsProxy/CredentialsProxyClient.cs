namespace UiPath.Service.Core.CredentialsProxy
{
    /// <summary>
    /// The client of the credentials proxy that the server's notifications may name; the server
    /// controller keeps one for the notification processor.
    /// </summary>
    public sealed class CredentialsProxyClient
    {
    }
}
