using System;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Identity;
using Abp.Authorization.Users;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.Model.Authentication
{
    /// <summary>
    /// A user of the orchestrator (a person, a directory user or a directory group); a host user has
    /// no tenant. Key is the user's global id, which the identity service knows it by.
    /// </summary>
    public class UiUser : AbpUserBase
    {
        public Guid Key { get; set; }

        public UserType Type { get; set; }

        public bool? BypassBasicAuthRestriction { get; set; }

        /// <summary>
        /// The sessions the user (or, for a group, each of its members) may open.
        /// </summary>
        public SessionTypes AllowedSessions { get; set; }

        public bool MayHavePersonalWorkspace { get; set; }

        /// <summary>
        /// The user works only in their personal workspace.
        /// </summary>
        public bool RestrictToPersonalWorkspace { get; set; }

        public bool IsEmailConfirmed { get; set; }

        /// <summary>
        /// The password was given by someone else and must be changed at the next login.
        /// </summary>
        public bool IsFirstLogin { get; set; }

        public string NormalizedUserName { get; set; }

        public string NormalizedEmailAddress { get; set; }

        /// <summary>
        /// The user and e-mail names as lookups compare them (upper case, culture-invariant).
        /// </summary>
        public void SetNormalizedNames()
        {
            NormalizedUserName = UserName?.ToUpperInvariant();
            NormalizedEmailAddress = EmailAddress?.ToUpperInvariant();
        }

        /// <summary>
        /// A password of 24 random characters with upper and lower case letters and digits, for
        /// accounts that never log in with a password.
        /// </summary>
        public static string CreateRandomPassword()
        {
            const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz23456789";
            var chars = new char[24];
            for (var i = 0; i < chars.Length; i++)
            {
                chars[i] = letters[RandomNumberGenerator.GetInt32(letters.Length)];
            }

            // One of each kind at fixed places, so any complexity rule on kinds is met.
            chars[0] = 'A';
            chars[1] = 'a';
            chars[2] = '2';
            return new string(chars);
        }

        /// <summary>
        /// The "admin" user of a tenant, with the given e-mail, names and password (hashed); a
        /// one-time password must be changed at the first login.
        /// </summary>
        public static UiUser CreateTenantAdminUser(int tenantId, string emailAddress, string password, bool isOneTimePassword, string name, string surname)
        {
            var user = new UiUser
            {
                TenantId = tenantId,
                UserName = "admin",
                Name = name,
                Surname = surname,
                EmailAddress = emailAddress,
                IsFirstLogin = isOneTimePassword,
                Type = UserType.User,
            };
            user.Password = new PasswordHasher<UiUser>().HashPassword(user, password);
            user.SetNormalizedNames();
            return user;
        }
    }
}
