/*
 * Mail client that discards every message. SendAsync returns a completed task without sending
 * anything, and disposal has nothing to release.
 */
using System.Threading.Tasks;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Services.Models;

namespace UiPath.IdentityServer.Application.Services
{
    internal class NullMailClient : IMailClient
    {
        public async ValueTask DisposeAsync()
        {
            await Task.CompletedTask;
        }

        public Task SendAsync(MailMessage mailMessage, ISenderDetails senderDetails = null)
        {
            return Task.CompletedTask;
        }
    }
}
