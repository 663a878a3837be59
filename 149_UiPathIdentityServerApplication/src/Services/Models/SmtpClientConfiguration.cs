/*
 * Holds SMTP host, port, credentials, SSL choice and sender address in one object. It implements
 * both ISmtpClientConfiguration and ISenderDetails, so one configured instance supplies both the
 * client settings and the From details.
 */
using UiPath.IdentityServer.Resources;

namespace UiPath.IdentityServer.Application.Services.Models
{
    public sealed class SmtpClientConfiguration : ISmtpClientConfiguration, ISenderDetails
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Domain { get; set; }
        public bool EnableSsl { get; set; }
        public bool UseDefaultCredentials { get; set; }
        public string FromAddress { get; set; }
        public string FromDisplayName { get; set; }
    }
}
