/*
 * Sends a new value for a named message template to the identity server.
 */
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.IdentityServer.Interfaces
{
    public interface IIdentityServerMessageTemplateClient
    {
        Task UpdateIdentityServerMessageTemplateAsync(string templateName, string newValue);
    }
}
