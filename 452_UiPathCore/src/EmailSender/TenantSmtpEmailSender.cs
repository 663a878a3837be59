/*
 * Builds an SMTP email sender for one tenant from a configuration that is resolved out of the
 * global IoC container and initialized with that tenant id.
 */
using Abp.Dependency;
using Abp.Net.Mail.Smtp;

namespace UiPath.Core.EmailSender
{
    public class TenantSmtpEmailSender: SmtpEmailSender
    {
        public TenantSmtpEmailSender(TenantSmtpSenderConfiguration configuration)
            : base(configuration)
        {
        }

        public static TenantSmtpEmailSender GetForTenant(int tenantId)
        {
            TenantSmtpSenderConfiguration configuration = null;
            try
            {
                configuration = IocManager.Instance.Resolve<TenantSmtpSenderConfiguration>();
                configuration.Init(tenantId);
                return new TenantSmtpEmailSender(configuration);
            }
            finally
            {
                // The finally block hands the configuration back to the container even when Init
                // or construction throws.
                IocManager.Instance.Release(configuration);
            }
        }
    }
}
