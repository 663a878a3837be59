/*
 * Declares an asynchronously disposable mail client that sends a MailMessage, with sender details
 * optional and defaulting to null.
 */
using System;
using System.Threading.Tasks;
using UiPath.IdentityServer.Application.Services.Models;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface IMailClient : IAsyncDisposable
    {
        Task SendAsync(MailMessage mailMessage, ISenderDetails senderDetails = null);
    }
}
