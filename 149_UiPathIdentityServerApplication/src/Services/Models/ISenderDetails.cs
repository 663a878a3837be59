/*
 * Declares a mutable sender address and display name pair for outgoing mail.
 */
namespace UiPath.IdentityServer.Application.Services.Models
{
    public interface ISenderDetails
    {
        string FromAddress { get; set; }

        string FromDisplayName { get; set; }
    }
}
