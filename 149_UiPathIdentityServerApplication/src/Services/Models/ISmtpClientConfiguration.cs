/*
 * Declares mutable SMTP connection settings: host, port and SSL flag, plus credential fields made
 * of a default-credentials flag, user name, password and domain.
 */
namespace UiPath.IdentityServer.Application.Services.Models
{
    public interface ISmtpClientConfiguration
    {
        bool UseDefaultCredentials { get; set; }

        string UserName { get; set; }

        string Password { get; set; }

        string Domain { get; set; }

        string Host { get; set; }

        int Port { get; set; }

        bool EnableSsl { get; set; }
    }
}
