using System.Threading.Tasks;
using UiPath.IdentityServer.Application.Services.Models;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface ISendGridEmailService
    {
        Task SendEmailAsync(SendGridEmail sendGridEmail);
    }
}
