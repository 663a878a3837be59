/*
 * Declares one asynchronous operation that sends an email with a given subject and body to an
 * ApplicationUser.
 */
using System.Threading.Tasks;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface IEmailService
    {
        Task SendEmailAsync(ApplicationUser user, string subject, string body);
    }
}
