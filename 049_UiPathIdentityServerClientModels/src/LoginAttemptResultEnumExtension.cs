/*
 * Maps each of the ten listed LoginAttemptResult members to a camelCase string and back. The
 * nullable ToSerializedValue returns null for an empty value and otherwise calls the non-nullable
 * overload. ParseLoginAttemptResult is its inverse, so for listed members a round trip is
 * lossless. For example, InvalidUserNameTenancyName becomes "invalidUserNameTenancyName", which
 * parses back to InvalidUserNameTenancyName. A case added to one switch needs its twin in the
 * other, or that value is lost on the way back.
 */
using Newtonsoft.Json;

namespace UiPath.IdentityServer.Client.Models
{
    internal static class LoginAttemptResultEnumExtension
    {
        internal static string ToSerializedValue(this LoginAttemptResult? value)
        {
            // A null input returns here without reaching the switch.
            return value.HasValue ? ToSerializedValue(value.Value) : null;
        }

        internal static string ToSerializedValue(this LoginAttemptResult value)
        {
            switch(value)
            {
                case LoginAttemptResult.Success:
                    return "success";
                case LoginAttemptResult.InvalidPassword:
                    return "invalidPassword";
                case LoginAttemptResult.UserIsNotActive:
                    return "userIsNotActive";
                case LoginAttemptResult.InvalidUserNameTenancyName:
                    return "invalidUserNameTenancyName";
                case LoginAttemptResult.TenantIsNotActive:
                    return "tenantIsNotActive";
                case LoginAttemptResult.UserEmailIsNotConfirmed:
                    return "userEmailIsNotConfirmed";
                case LoginAttemptResult.UnknownExternalLogin:
                    return "unknownExternalLogin";
                case LoginAttemptResult.LockedOut:
                    return "lockedOut";
                case LoginAttemptResult.ExternalFailedAuthentication:
                    return "externalFailedAuthentication";
                case LoginAttemptResult.AdLogin:
                    return "adLogin";
            }
            // Any value without a case above, including an undefined cast integer, falls through
            // to null.
            return null;
        }

        /// <summary>
        /// As an extension on string it can be called on null; a null or unrecognized string
        /// matches no case and returns null.
        /// </summary>
        internal static LoginAttemptResult? ParseLoginAttemptResult(this string value)
        {
            switch(value)
            {
                case "success":
                    return LoginAttemptResult.Success;
                case "invalidPassword":
                    return LoginAttemptResult.InvalidPassword;
                case "userIsNotActive":
                    return LoginAttemptResult.UserIsNotActive;
                case "invalidUserNameTenancyName":
                    return LoginAttemptResult.InvalidUserNameTenancyName;
                case "tenantIsNotActive":
                    return LoginAttemptResult.TenantIsNotActive;
                case "userEmailIsNotConfirmed":
                    return LoginAttemptResult.UserEmailIsNotConfirmed;
                case "unknownExternalLogin":
                    return LoginAttemptResult.UnknownExternalLogin;
                case "lockedOut":
                    return LoginAttemptResult.LockedOut;
                case "externalFailedAuthentication":
                    return LoginAttemptResult.ExternalFailedAuthentication;
                case "adLogin":
                    return LoginAttemptResult.AdLogin;
            }
            // String cases compare ordinally and case-sensitively, so "Success" or "lockedout"
            // yields null.
            return null;
        }
    }
}
