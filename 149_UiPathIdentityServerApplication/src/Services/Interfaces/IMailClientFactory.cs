/*
 * Declares a factory that asynchronously builds an IMailClient from an SmtpClientConfiguration;
 * the returned client is IAsyncDisposable, so the caller disposes it.
 */
using System.Threading.Tasks;
using UiPath.IdentityServer.Application.Services.Models;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface IMailClientFactory
    {
        Task<IMailClient> CreateForConfigAsync(SmtpClientConfiguration clientConfiguration);
    }
}
