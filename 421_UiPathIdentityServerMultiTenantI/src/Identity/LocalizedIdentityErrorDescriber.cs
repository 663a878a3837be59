using System.Globalization;
using Microsoft.AspNetCore.Identity;
using UiPath.IdentityServer.Resources.Server;

namespace UiPath.IdentityServer.MultiTenant.Identity.Identity
{
    /// <summary>
    /// The identity errors with the library's codes and the server's (translatable) texts.
    /// </summary>
    public class LocalizedIdentityErrorDescriber : IdentityErrorDescriber
    {
        public override IdentityError DefaultError() => Localize(base.DefaultError(), Resource.DefaultError);
        public override IdentityError ConcurrencyFailure() => Localize(base.ConcurrencyFailure(), Resource.ConcurrencyFailure);
        public override IdentityError InvalidToken() => Localize(base.InvalidToken(), Resource.InvalidToken);
        public override IdentityError RecoveryCodeRedemptionFailed() => Localize(base.RecoveryCodeRedemptionFailed(), Resource.RecoveryCodeRedemptionFailed);
        public override IdentityError LoginAlreadyAssociated() => Localize(base.LoginAlreadyAssociated(), Resource.LoginAlreadyAssociated);
        public override IdentityError InvalidUserName(string userName) => Localize(base.InvalidUserName(userName), Resource.InvalidUserName, userName);
        public override IdentityError InvalidEmail(string email) => Localize(base.InvalidEmail(email), Resource.InvalidEmail, email);
        public override IdentityError DuplicateUserName(string userName) => Localize(base.DuplicateUserName(userName), Resource.DuplicateUserName, userName);
        public override IdentityError DuplicateEmail(string email) => Localize(base.DuplicateEmail(email), Resource.DuplicateEmail, email);
        public override IdentityError InvalidRoleName(string role) => Localize(base.InvalidRoleName(role), Resource.InvalidRoleName, role);
        public override IdentityError DuplicateRoleName(string role) => Localize(base.DuplicateRoleName(role), Resource.DuplicateRoleName, role);
        public override IdentityError UserAlreadyHasPassword() => Localize(base.UserAlreadyHasPassword(), Resource.UserAlreadyHasPassword);
        public override IdentityError UserLockoutNotEnabled() => Localize(base.UserLockoutNotEnabled(), Resource.UserLockoutNotEnabled);
        public override IdentityError UserAlreadyInRole(string role) => Localize(base.UserAlreadyInRole(role), Resource.UserAlreadyInRole, role);
        public override IdentityError UserNotInRole(string role) => Localize(base.UserNotInRole(role), Resource.UserNotInRole, role);
        public override IdentityError PasswordTooShort(int length) => Localize(base.PasswordTooShort(length), Resource.PasswordTooShort, length);
        public override IdentityError PasswordRequiresUniqueChars(int uniqueChars) => Localize(base.PasswordRequiresUniqueChars(uniqueChars), Resource.PasswordRequiresUniqueChars, uniqueChars);
        public override IdentityError PasswordRequiresNonAlphanumeric() => Localize(base.PasswordRequiresNonAlphanumeric(), Resource.PasswordRequiresNonAlphanumeric);
        public override IdentityError PasswordRequiresDigit() => Localize(base.PasswordRequiresDigit(), Resource.PasswordRequiresDigit);
        public override IdentityError PasswordRequiresLower() => Localize(base.PasswordRequiresLower(), Resource.PasswordRequiresLower);
        public override IdentityError PasswordRequiresUpper() => Localize(base.PasswordRequiresUpper(), Resource.PasswordRequiresUpper);

        private static IdentityError Localize(IdentityError error, string format, params object[] args)
        {
            error.Description = args.Length == 0 ? format : string.Format(CultureInfo.CurrentCulture, format, args);
            return error;
        }
    }
}
