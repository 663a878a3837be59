namespace UiPath.IdentityServer.Application.ExtensionMethods
{
    using System.Collections.Generic;
    using global::IdentityServer4.Extensions;
    using Microsoft.AspNetCore.Identity;
    using UiPath.IdentityServer.Resources.Server;

    /// <summary>
    /// Defines a set of error descriptors.
    /// </summary>
    public static class UiIdentityErrors
    {
        /// <summary>
        /// A default describer is used only to read the standard error code strings, so the mapping
        /// keys always match what the identity framework emits.
        /// </summary>
        private static readonly IdentityErrorDescriber MicrosoftErrorDescriber = new IdentityErrorDescriber();

        #region [- Microsoft Error Codes mapping -]

        /// <summary>
        /// The arguments passed below are placeholders: only the Code of each error is read, and a
        /// describer's code does not depend on its arguments. A standard code missing from this
        /// table passes through unchanged.
        /// </summary>
        private static readonly IDictionary<string, string> ErrorCodeMapping = new Dictionary<string, string>
        {
            { MicrosoftErrorDescriber.PasswordMismatch().Code, UiIdentityErrorCodes.PasswordMismatch },
            { MicrosoftErrorDescriber.PasswordTooShort(0).Code, UiIdentityErrorCodes.PasswordTooShort },
            { MicrosoftErrorDescriber.PasswordRequiresNonAlphanumeric().Code, UiIdentityErrorCodes.PasswordRequiresNonAlphanumeric },
            { MicrosoftErrorDescriber.PasswordRequiresDigit().Code, UiIdentityErrorCodes.PasswordRequiresDigit },
            { MicrosoftErrorDescriber.PasswordRequiresLower().Code, UiIdentityErrorCodes.PasswordRequiresLower },
            { MicrosoftErrorDescriber.PasswordRequiresUpper().Code, UiIdentityErrorCodes.PasswordRequiresUpper },
            { MicrosoftErrorDescriber.PasswordRequiresUniqueChars(0).Code, UiIdentityErrorCodes.PasswordRequiresUniqueChars },
            { MicrosoftErrorDescriber.InvalidUserName(string.Empty).Code, UiIdentityErrorCodes.InvalidUserName },
            { MicrosoftErrorDescriber.DuplicateUserName(string.Empty).Code, UiIdentityErrorCodes.DuplicateUserName },
            { MicrosoftErrorDescriber.InvalidEmail(string.Empty).Code, UiIdentityErrorCodes.InvalidEmail },
            { MicrosoftErrorDescriber.DuplicateEmail(string.Empty).Code, UiIdentityErrorCodes.DuplicateEmail },
        };

        #endregion

        /// <summary>
        /// Replaces the provided error codes with new ones, which can be customized by the developers if needed,
        /// since errors are now internationalized.
        /// </summary>
        public static void TranslateErrorCode(this IdentityResult result)
        {
            // A null result or one with no errors is left as it is.
            if (result == null || result.Errors.IsNullOrEmpty())
            {
                return;
            }

            // Codes are rewritten in place on the errors the result already holds, so the caller
            // sees the new codes without getting a new object back. Descriptions are left
            // untouched.
            foreach (var error in result.Errors)
            {
                // Only codes found in the mapping are replaced. Custom codes are not keys, so
                // running this twice on the same result changes nothing further.
                if (ErrorCodeMapping.ContainsKey(error.Code))
                {
                    error.Code = ErrorCodeMapping[error.Code];
                }
            }
        }

        #region [- Microsoft Identity Validators translation -]

        // https://github.com/aspnet/AspNetCore/blob/master/src/Identity/Extensions.Core/src/IdentityErrorDescriber.cs

        // https://github.com/aspnet/AspNetCore/blob/master/src/Identity/Extensions.Core/src/UserValidator.cs

        // https://github.com/aspnet/AspNetCore/blob/master/src/Identity/Extensions.Core/src/PasswordValidator.cs

        #endregion

        #region [- Custom Errors -]

        /// <summary>
        /// Returns an <see cref="IdentityError"/> indicating the tenant is invalid.
        /// </summary>
        public static IdentityError InvalidTenant()
        {
            // Each factory returns a new instance, so callers may change the returned error
            // without affecting later calls. Descriptions come from the localized resources, so
            // their text follows the current UI culture.
            return new IdentityError { Code = UiIdentityErrorCodes.InvalidTenant, Description = Resource.InvalidTenant };
        }

        /// <summary>
        /// Returns an <see cref="IdentityError"/> indicating the user is inactive.
        /// </summary>
        public static IdentityError InactiveUser()
        {
            return new IdentityError { Code = UiIdentityErrorCodes.UserInactive, Description = Resource.InactiveUser };
        }

        /// <summary>
        /// Returns an <see cref="IdentityError"/> indicating the new password doesn't meet the complexity rules.
        /// </summary>
        public static IdentityError PasswordRequiresComplexity()
        {
            return new IdentityError { Code = UiIdentityErrorCodes.PasswordRequiresComplexity, Description = Resource.Auth_PasswordStrengthInvalid };
        }

        /// <summary>
        /// Returns an <see cref="IdentityError"/> indicating the ChangePassword is not allowed due to complexity rules.
        /// </summary>
        public static IdentityError ChangePasswordNotAllowed()
        {
            return new IdentityError { Code = UiIdentityErrorCodes.ChangePasswordNotAllowed, Description = Resource.Auth_ChangePasswordNotAllowed };
        }

        /// <summary>
        /// Returns an <see cref="IdentityError"/> indicating the new password was already used within the password history limit.
        /// </summary>
        public static IdentityError CannotUsePreviousPassword(string passwordHistoryLimit)
        {
            // The limit is formatted into the resource text as the first placeholder; a resource
            // string with no placeholder simply ignores it.
            return new IdentityError { Code = UiIdentityErrorCodes.CannotUsePreviousPassword, Description = string.Format(Resource.Auth_CannotReusePasswordHistory, passwordHistoryLimit) };
        }

        /// <summary>
        /// Returns an <see cref="IdentityError"/> indicating the user cannot log in.
        /// </summary>
        public static IdentityError UserNotFound()
        {
            return new IdentityError { Code = UiIdentityErrorCodes.UserNotFound, Description = Resource.UserNotFound };
        }

        /// <summary>
        /// Returns an <see cref="IdentityError"/> indicating the user is not allowed to sign in to the system.
        /// </summary>
        public static IdentityError SignInNotAllowed()
        {
            return new IdentityError { Code = UiIdentityErrorCodes.SignInNotAllowed, Description = Resource.SignInNotAllowed };
        }

        /// <summary>
        /// Returns an <see cref="IdentityError"/> indicating the users account was locked out.
        /// </summary>
        public static IdentityError LockedOut(string userName)
        {
            // The user name is placed into the localized lockout message through the first format
            // placeholder.
            return new IdentityError { Code = UiIdentityErrorCodes.UserLockedOut, Description = string.Format(Resource.LockedOut, userName) };
        }

        /// <summary>
        /// Returns an <see cref="IdentityError"/> indicating the username or password are invalid.
        /// </summary>
        public static IdentityError InvalidCredentials()
        {
            return new IdentityError { Code = UiIdentityErrorCodes.InvalidCredentials, Description = Resource.InvalidCredentials };
        }

        /// <summary>
        /// Returns an <see cref="IdentityError"/> indicating the authentication is restricted by User Settings.
        /// </summary>
        public static IdentityError BasicAuthenticationRestricted()
        {
            return new IdentityError { Code = UiIdentityErrorCodes.BasicAuthenticationRestricted, Description = Resource.BasicAuthenticationRestricted };
        }

        /// <summary>
        /// Returns an <see cref="IdentityError"/> indicating the password needs to be changed on first login.
        /// </summary>
        public static IdentityError FirstLoginChangePassword()
        {
            return new IdentityError { Code = UiIdentityErrorCodes.FirstLoginChangePassword, Description = Resource.Auth_FirstLoginChangePassword };
        }

        /// <summary>
        /// Returns an <see cref="IdentityError"/> indicating the password has expired.
        /// </summary>
        public static IdentityError PasswordHasExpired()
        {
            return new IdentityError { Code = UiIdentityErrorCodes.PasswordHasExpired, Description = Resource.Auth_PasswordHasExpired };
        }

        /// <summary>
        /// Returns an <see cref="IdentityError"/> indicating the user attempted to change the password with the same passowrd.
        /// </summary>
        public static IdentityError ChangePasswordSamePassword()
        {
            return new IdentityError { Code = UiIdentityErrorCodes.ChangePasswordSamePassword, Description = Resource.Auth_ChangePasswordSamePassword };
        }

        /// <summary>
        /// Returns an <see cref="IdentityError"/> indicating the change password has failed.
        /// </summary>
        public static IdentityError ChangePasswordFailed()
        {
            return new IdentityError { Code = UiIdentityErrorCodes.ChangePasswordFailed, Description = Resource.Auth_ChangePasswordFailed };
        }

        /// <summary>
        /// Returns an <see cref="IdentityError"/> indicating the login has failed.
        /// </summary>
        public static IdentityError UserLoginFailed()
        {
            return new IdentityError { Code = UiIdentityErrorCodes.UserLoginFailed, Description = Resource.UserLoginFailed};
        }

        #endregion

    }
}
