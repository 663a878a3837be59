/*
 * Defines the string codes carried by sign-in, password and account errors, each with the MTI_
 * prefix. UiIdentityErrors builds IdentityError objects from these codes. It also rewrites ASP.NET
 * Core Identity's built-in codes to the ones numbered 10 to 20 here. The fields are static
 * readonly, so callers read their values at run time, and they can't be used as switch case labels
 * or attribute arguments.
 */
namespace UiPath.IdentityServer.Application.ExtensionMethods
{
    /// <summary>
    /// Constants for the Error Codes.
    /// Note: To keep backwards compatibility, for Microsoft predefined error codes
    /// we'll use the already defined constants in MS Identity package.
    /// </summary>
    public static class UiIdentityErrorCodes
    {
        #region [- Custom Error Codes -]

        /// <summary>
        /// Numbers in this region run from 1 to 25, one per field, with none repeated; a new code
        /// needs an unused number to stay unique.
        /// </summary>
        public static readonly string InvalidTenant = "MTI_1";

        public static readonly string PasswordRequiresComplexity = "MTI_2";

        public static readonly string ChangePasswordNotAllowed = "MTI_3";

        public static readonly string CannotUsePreviousPassword = "MTI_4";

        public static readonly string UserNotFound = "MTI_5";

        public static readonly string SignInNotAllowed = "MTI_6";

        public static readonly string InvalidCredentials = "MTI_7";

        public static readonly string FirstLoginChangePassword = "MTI_8";

        public static readonly string PasswordHasExpired = "MTI_9";

        public static readonly string PasswordMismatch = "MTI_10";

        public static readonly string PasswordTooShort = "MTI_11";

        public static readonly string PasswordRequiresNonAlphanumeric = "MTI_12";

        public static readonly string PasswordRequiresDigit = "MTI_13";

        public static readonly string PasswordRequiresLower = "MTI_14";

        public static readonly string PasswordRequiresUpper = "MTI_15";

        public static readonly string PasswordRequiresUniqueChars = "MTI_16";

        public static readonly string InvalidUserName = "MTI_17";

        public static readonly string DuplicateUserName = "MTI_18";

        public static readonly string InvalidEmail = "MTI_19";

        public static readonly string DuplicateEmail = "MTI_20";

        public static readonly string ChangePasswordSamePassword = "MTI_21";

        public static readonly string UserInactive = "MTI_22";

        public static readonly string UserLockedOut = "MTI_23";

        public static readonly string BasicAuthenticationRestricted = "MTI_24";

        public static readonly string ChangePasswordFailed = "MTI_25";

        #endregion

        #region [- UiPath Error Codes -]

        /// <summary>
        /// This region starts a separate range at 221, so no field here uses the numbers 26 to 220.
        /// </summary>
        public static readonly string UserLoginFailed = "MTI_221";

        #endregion

    }
}
