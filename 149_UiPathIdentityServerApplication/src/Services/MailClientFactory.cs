/*
 * Turns an SMTP configuration into a ready mail client. A configuration without a host or port
 * yields a NullMailClient. Otherwise a MailKit SmtpClient is connected, optionally authenticated,
 * and wrapped in MailKitSmtpClient.
 */
using System.Net;
using System.Threading.Tasks;
using MailKit.Net.Smtp;
using MailKit.Security;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Services.Models;

namespace UiPath.IdentityServer.Application.Services
{
    public class MailClientFactory : IMailClientFactory
    {
        public async Task<IMailClient> CreateForConfigAsync(SmtpClientConfiguration clientConfiguration)
        {
            var client = new SmtpClient();
            // Any failure while connecting or authenticating disposes the SmtpClient and rethrows;
            // on success, ownership passes to the returned wrapper.
            try
            {
                // Port 0 counts as not configured, the same as a blank host.
                if (string.IsNullOrWhiteSpace(clientConfiguration.Host) || clientConfiguration.Port == 0)
                {
                    // return a "no host, no port" client
                    return new NullMailClient();
                }

                SecureSocketOptions options = GetSecureSocketOptions(clientConfiguration.EnableSsl);

                await client.ConnectAsync(clientConfiguration.Host, clientConfiguration.Port, options);

                // With default credentials, no authentication step runs at all.
                if (!clientConfiguration.UseDefaultCredentials)
                {
                    // The domain is passed only when it is non-blank.
                    var credentials = string.IsNullOrWhiteSpace(clientConfiguration.Domain) ? new NetworkCredential(clientConfiguration.UserName, clientConfiguration.Password)
                                    : new NetworkCredential(clientConfiguration.UserName, clientConfiguration.Password, clientConfiguration.Domain);
                    await client.AuthenticateAsync(credentials);
                }

                return new MailKitSmtpClient(client, clientConfiguration);
            }
            catch
            {
                client.Dispose();
                throw;
            }
        }

        private SecureSocketOptions GetSecureSocketOptions(bool enableSsl)
        {
            // With EnableSsl, STARTTLS is required and connecting fails if the server does not
            // offer it. Without EnableSsl, no TLS is attempted at all.
            return enableSsl
                ? SecureSocketOptions.StartTls
                : SecureSocketOptions.None;
        }
    }
}
