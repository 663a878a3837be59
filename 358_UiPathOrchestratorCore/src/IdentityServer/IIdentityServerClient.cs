using UiPath.Orchestrator.Core.IdentityServer.Interfaces;

namespace UiPath.Orchestrator.Core.IdentityServer
{
    /// <summary>
    /// The identity server's client as a whole: users (login attempts among them) and message
    /// templates, as <see cref="IdentityServerIntegration"/> serves them.
    /// </summary>
    public interface IIdentityServerClient : IIdentityServerUserClient, IIdentityServerMessageTemplateClient
    {
    }
}
