/*
 * Supplies one tenant's SMTP settings to ABP's SMTP email sender. The properties stay empty until
 * Init is called with a tenant id, and Init then reads each value from the setting manager for
 * that tenant. Init must therefore run before the configuration is used. Because the class is
 * registered as transient, each resolved instance needs its own Init call.
 */
using Abp.Configuration;
using Abp.Dependency;
using Abp.Net.Mail;
using Abp.Net.Mail.Smtp;
using UiPath.Core.Extensions;
using ISettingManager = Abp.Configuration.ISettingManager;

namespace UiPath.Core.EmailSender
{
    public class TenantSmtpSenderConfiguration : ISmtpEmailSenderConfiguration, ITransientDependency
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Domain { get; set; }
        public bool EnableSsl { get; set; }
        public bool UseDefaultCredentials { get; set; }
        public string DefaultFromAddress { get; set; }
        public string DefaultFromDisplayName { get; set; }

        private readonly ISettingManager _settingManager;

        public TenantSmtpSenderConfiguration(ISettingManager settingManager)
        {
            _settingManager = settingManager;
        }

        /// <summary>
        /// The values are read once, when Init runs. Settings changed later are picked up only if
        /// Init is called again, and the public setters can still override single values afterward.
        /// </summary>
        public void Init(int tenantId)
        {
            Host = _settingManager.GetSettingValue(EmailSettingNames.Smtp.Host, tenantId);
            // Port, EnableSsl and UseDefaultCredentials are read as typed values. All the others
            // are read as strings.
            Port = _settingManager.GetSettingValue<int>(EmailSettingNames.Smtp.Port, tenantId);
            UserName = _settingManager.GetSettingValue(EmailSettingNames.Smtp.UserName, tenantId);
            Password = _settingManager.GetSettingValue(EmailSettingNames.Smtp.Password, tenantId);
            Domain = _settingManager.GetSettingValue(EmailSettingNames.Smtp.Domain, tenantId);
            EnableSsl = _settingManager.GetSettingValue<bool>(EmailSettingNames.Smtp.EnableSsl, tenantId);
            UseDefaultCredentials = _settingManager.GetSettingValue<bool>(EmailSettingNames.Smtp.UseDefaultCredentials, tenantId);

            // The sender address and display name come from the general email settings, not from
            // the Smtp group.
            DefaultFromAddress = _settingManager.GetSettingValue(EmailSettingNames.DefaultFromAddress, tenantId);
            DefaultFromDisplayName = _settingManager.GetSettingValue(EmailSettingNames.DefaultFromDisplayName, tenantId);
        }
    }
}
