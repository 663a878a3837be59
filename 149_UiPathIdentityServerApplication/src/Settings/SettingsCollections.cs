/*
 * Static name tables for settings. They list which keys have application or tenant scope, which
 * are sensitive, which keys require a companion group, and how names from another settings source
 * map to local keys. ExclusiveApplicationSettings and SubSettingsSets are derived from tables
 * declared above them. Static initializers run in text order, so moving a derived member above its
 * sources would make type initialization fail on null.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace UiPath.IdentityServer.Application.Settings
{
    public static class SettingsCollections
    {
        /// <summary>
        /// Each entry pairs a trigger key with the keys that must come with it. Here, saving the
        /// SMTP host requires the port, user name, password and sender address.
        /// </summary>
        public static readonly (string, string[])[] SubSettingsSetsDefinition = new (string, string[])[1]
        {
            (
                "Email.Smtp.Host",
                new[]
                {
                    "Email.Smtp.Port", "Email.Smtp.UserName", "Email.Smtp.Password",
                    "Email.Smtp.FromEmail"
                }
            )
        };

        /// <summary>
        /// This set uses the default case-sensitive comparer, unlike the other sets here, which
        /// ignore case under the invariant culture.
        /// </summary>
        public static IReadOnlyCollection<string> ApplicationSettings { get; } =
            ImmutableHashSet.Create(
                "Auth.UserLockOut.IsEnabled",
                "Auth.UserLockOut.MaxFailedAccessAttemptsBeforeLockout",
                "Auth.UserLockOut.DefaultAccountLockoutSeconds",
                "Auth.Password.DefaultExpirationDays",
                "Language");

        /// <summary>
        /// The only key marked as sensitive is the SMTP password.
        /// </summary>
        public static IReadOnlyCollection<string> SensitiveSettings { get; } =
            ImmutableHashSet.Create(StringComparer.InvariantCultureIgnoreCase,
                "Email.Smtp.Password");

        /// <summary>
        /// Adds three password keys to those in ApplicationSettings: complexity, previous use limit
        /// and change after first login.
        /// </summary>
        public static IReadOnlyCollection<string> TenantSettings { get; } =
            ImmutableHashSet.Create(StringComparer.InvariantCultureIgnoreCase,
                "Auth.Password.PasswordComplexity",
                "Auth.UserLockOut.IsEnabled",
                "Auth.UserLockOut.DefaultAccountLockoutSeconds",
                "Auth.UserLockOut.MaxFailedAccessAttemptsBeforeLockout",
                "Auth.Password.DefaultExpirationDays",
                "Auth.Password.PreviousUseLimit",
                "Auth.Password.ShouldChangePasswordAfterFirstLogin",
                "Language"
            );

        /// <summary>
        /// Enumerable.Except compares with the default case-sensitive comparer. Every key in
        /// ApplicationSettings also appears in TenantSettings with the same spelling, so with the
        /// tables as written this set is empty.
        /// </summary>
        public static IReadOnlyCollection<string> ExclusiveApplicationSettings { get; } =
            new HashSet<string>(ApplicationSettings.Except(TenantSettings), StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Looked up case-insensitively by trigger key, and each group is a case-insensitive set. A
        /// trigger listed twice in the definition would give several groups, which
        /// SettingsValidator checks one by one.
        /// </summary>
        public static ILookup<string, ImmutableHashSet<string>>
            SubSettingsSets { get; } =
            SubSettingsSetsDefinition.ToLookup(
                tp => tp.Item1,
                tp => ImmutableHashSet.Create(
                        StringComparer.InvariantCultureIgnoreCase,
                        tp.Item2),
                StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Maps names from another settings source (left) to this server's keys (right), ignoring
        /// case on lookup. Most names map to themselves. Some are renamed: for example, the default
        /// from-address becomes Email.Smtp.FromEmail and the default language name becomes
        /// Language. Adding a left-hand name again with a different value throws, which would make
        /// type initialization fail.
        /// </summary>
        public static IReadOnlyDictionary<string, string> OrchestratorToIdentityServerSettingNamesMapping { get; } =
            ImmutableDictionary.Create<string, string>(StringComparer.InvariantCultureIgnoreCase).Add("CustomTitle", "CustomTitle").Add("Abp.Net.Mail.Smtp.Host", "Email.Smtp.Host").Add("Abp.Net.Mail.Smtp.Port", "Email.Smtp.Port").Add("Abp.Net.Mail.Smtp.UserName", "Email.Smtp.UserName").Add("Abp.Net.Mail.Smtp.Password", "Email.Smtp.Password").Add("Abp.Net.Mail.Smtp.Domain", "Email.Smtp.Domain").Add("Abp.Net.Mail.DefaultFromAddress", "Email.Smtp.FromEmail").Add("Abp.Net.Mail.DefaultFromDisplayName", "Email.Smtp.FromDisplayName").Add("Abp.Net.Mail.Smtp.EnableSsl", "Email.Smtp.EnableSsl").Add("Abp.Net.Mail.Smtp.UseDefaultCredentials", "Email.Smtp.UseDefaultCredentials").Add("Auth.UserLockOut.IsEnabled", "Auth.UserLockOut.IsEnabled").Add("Auth.UserLockOut.MaxFailedAccessAttemptsBeforeLockout", "Auth.UserLockOut.MaxFailedAccessAttemptsBeforeLockout").Add("Auth.UserLockOut.DefaultAccountLockoutSeconds", "Auth.UserLockOut.DefaultAccountLockoutSeconds").Add("Auth.Password.DefaultExpirationDays", "Auth.Password.DefaultExpirationDays").Add("Auth.Password.PreviousUseLimit", "Auth.Password.PreviousUseLimit").Add("Auth.Password.ShouldChangePasswordAfterFirstLogin", "Auth.Password.ShouldChangePasswordAfterFirstLogin").Add("Auth.RememberMe.Enabled", "Auth.RememberMe.Enabled").Add("Auth.AllowChangePassword", "Auth.AllowChangePassword").Add("Auth.CookieExpireMinutes", "Auth.CookieExpireMinutes").Add("Auth.ExternalLogoutUrl", "Auth.ExternalLogoutUrl").Add("PasswordComplexity", "Auth.Password.PasswordComplexity").Add("Abp.Localization.DefaultLanguageName", "Language").Add("MultiTenancy.EncryptionKeyIdentifier", "MultiTenancy.EncryptionKeyIdentifier").Add("Abp.Timing.TimeZone", "TimeZone").Add("TermsAndConditionsRegisterUrl", "TermsAndConditionsUrl");
    }
}
