/*
 * User entity that extends the ABP user with a UserType and adds static helpers that make random
 * passwords, a tenant admin user, placeholder email addresses and robot account user names, and
 * strip those marks back off. FillInvalidProperties fills empty fields with generated values.
 */
using Abp.Authorization.Users;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Microsoft.AspNet.Identity;
using UiPath.Core;
using UiPath.Core.Enums;
using Abp.Extensions;

namespace UiPath.Core.Model.Users
{
    public class UiUser : AbpUser<UiUser>
    {
        public const string DefaultPassword = "890iop";
        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global", Justification = "Used for deserialization")]
        public UserType Type { get; set; }

        public static string CreateRandomPassword()
        {
            // Format "N" gives 32 hex digits without dashes, and only the first 16 are kept.
            return Guid.NewGuid().ToString("N").Truncate(16);
        }

        public static UiUser CreateTenantAdminUser(int tenantId, string emailAddress, string password)
        {
            // UserName, Name and Surname all take AbpUserBase.AdminUserName.
            var user = new UiUser
            {
                TenantId = tenantId,
                UserName = AbpUserBase.AdminUserName,
                Name = AbpUserBase.AdminUserName,
                Surname = AbpUserBase.AdminUserName,
                EmailAddress = emailAddress
            };

            // Stores the ASP.NET Identity hash of the password, not the password itself.
            user.Password = new PasswordHasher().HashPassword(password);

            return user;
        }

        public void FillInvalidProperties()
        {
            // Each field changes only when it is null or empty; EmailAddress is built from
            // UserName, so an empty UserName yields "@autogen.com".
            if (string.IsNullOrEmpty(Password))
            {
                Password = CreateRandomPassword();
            }

            if (string.IsNullOrEmpty(EmailAddress))
            {
                EmailAddress = GenerateEmailAddress(UserName);
            }

            if (string.IsNullOrEmpty(Name))
            {
                Name = "autogenField";
            }

            if (string.IsNullOrEmpty(Surname))
            {
                Surname = "autogenField";
            }
        }

        public static string GenerateEmailAddress(string username)
        {
            return $"{username}@autogen.com";
        }

        public static string StripAutogenEmailAddress(string emailAddress)
        {
            // Reverses GenerateEmailAddress by returning empty for any address with that suffix; a
            // null address throws.
            if (emailAddress.EndsWith("@autogen.com"))
            {
                return string.Empty;
            }

            return emailAddress;
        }

        public static string CreateRobotUsername(string robotName)
        {
            // Drops every character that is not an ASCII letter or digit, e.g. "Robot 1!" gives
            // "Robot1.robotAccount".
            var regex = new Regex("[^a-zA-Z0-9]");
            return $"{regex.Replace(robotName, "")}.robotAccount";
        }

        public static string StripRobotUsername(string robotName)
        {
            // Removes the suffix wherever it appears in the name, not only at its end.
            return robotName.Replace(".robotAccount", string.Empty);
        }
    }
}
