/*
 * Provides static checks for IIS setup input, each returning a status or bool plus an out
 * localized message that is empty on success. Port validation runs range checks before an optional
 * live availability probe. Certificate validation looks the certificate up in the local machine's
 * personal store and treats a host-name mismatch only as a warning. Credential validation attempts
 * a Windows logon, then resolves the account to a SID, and turns any exception into the same
 * failure message.
 */
using System;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using UiPath.Common.Helpers;
using UiPath.Common.Resources;

namespace UiPath.Common.Validations
{
    public class IisValidator
    {
        /// <summary>
        /// Validate that the  port string is a number greater than 0 and
        /// less than or equal to 65535.
        /// Validate that the port is not being used by other applications
        /// </summary>
        /// <param name="portString"></param>
        /// <param name="checkPortAvailability"></param>
        /// <param name="errorMessage"></param>
        /// <returns>Port status and an error message if any was found</returns>
        public static PortStatus ValidatePort(string portString, bool checkPortAvailability, out LocalizedString errorMessage)
        {
            // The parse result is not checked. Non-numeric, empty or null input leaves port at 0,
            // which falls into BadRange below; e.g. "abc" gives BadRange.
            int.TryParse(portString, out int port);

            if (port < 1 || port > 65535)
            {
                errorMessage = Strings.PortRangeNotValid;
                return PortStatus.BadRange;
            }

            // This runs after the range check and before the availability probe, so "80" is
            // rejected without probing whether it is in use.
            if(port == 80)
            {
                errorMessage = Strings.InvalidPortForHttps;
                return PortStatus.InvalidForHttps;
            }

            if (checkPortAvailability && !IisHelper.IsPortAvailable(port))
            {
                errorMessage = Strings.GetPortUsedByOtherApplication(portString);
                return PortStatus.PortUsedByOtherApp;
            }

            errorMessage = LocalizedString.EmptyString;
            return PortStatus.Valid;
        }

        /// <summary>
        /// Validates that publicUrl makes sense against the subject of the SSL certificate (i.e. referring
        /// to URLs for large companies using their wildcard certificate)
        /// </summary>
        /// <param name="certificateSubject"></param>
        /// <param name="publicUrl"></param>
        /// <param name="errorMessage"></param>
        /// <param name="warningMessage"></param>
        /// <returns></returns>
        public static bool ValidatePublicUrlAgainstCertificate(string certificateSubject, string publicUrl, out LocalizedString errorMessage, out LocalizedString warningMessage )
        {
            errorMessage = LocalizedString.EmptyString;
            warningMessage = LocalizedString.EmptyString;

            var certificate = CertificateHelper.GetBySubjectOrThumbprint(certificateSubject, StoreLocation.LocalMachine, StoreName.My, out var findErrorMessage);
            // A missing certificate is the only case that returns false; the lookup's own message
            // is passed out unchanged.
            if (certificate == null)
            {
                errorMessage = findErrorMessage;
                return false;
            }

            var certificateHelper = new CertificateHelper(certificate);
            // A DNS mismatch sets only the warning, and the method still returns true, so callers
            // must read warningMessage separately.
            if (!certificateHelper.IsUrlDnsNameMatch(publicUrl))
            {
                warningMessage = Strings.CertificateDNSPublicUrlNoMatch;
            }

            return true;
        }

        public static bool ValidateAppPoolUserCredentials(string userName, string password, out LocalizedString errorMessage)
        {
            try
            {
                errorMessage = LocalizedString.EmptyString;
                WindowsLogon logon = new WindowsLogon(userName, password);

                // Interactive logon is tried first and batch logon only as a fallback. The out
                // values are discarded, and failure is declared only when both calls return a zero
                // handle.
                IntPtr hLogon = logon.GetInteractiveLogonHandle(out _);
                if(hLogon == IntPtr.Zero)
                {
                    hLogon = logon.GetBatchLogonHandle(out _);
                    if (hLogon == IntPtr.Zero)
                    {
                        errorMessage = Strings.UnableValidateAppPoolUser;
                        return false;
                    }
                }


                logon.CloseLogonHandle(hLogon);

                // The returned SID is discarded. The call matters because an unresolvable account
                // name makes NTAccount.Translate throw IdentityNotMappedException, which the catch
                // below reports as failure.
                GetUserSid(userName);
            }
            catch
            {
                errorMessage = Strings.UnableValidateAppPoolUser;
                return false;
            }

            return true;
        }


        private static IdentityReference GetUserSid(string userName)
        {
            var adjustedUserName = UsernameHelper.GetCanonicalUserName(userName);
            var account = new NTAccount(adjustedUserName);
            var sid = account.Translate(typeof(SecurityIdentifier));

            return sid;
        }

        private static X509Certificate2 GetX509Certificate(string certificateSubject, StoreLocation certLocation, StoreName storeName)
        {
            X509Store certStore = null;
            try
            {
                certStore = new X509Store(storeName, certLocation);
                certStore.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);

                // Returns the first certificate whose simple name equals the subject, ignoring
                // case. Any exception, such as a missing store under OpenExistingOnly, falls
                // through to null, and finally closes the store either way.
                return certStore.Certificates.OfType<X509Certificate2>()
                    .FirstOrDefault((c) =>
                        string.Equals(c.GetNameInfo(X509NameType.SimpleName, false),
                            certificateSubject,
                            StringComparison.OrdinalIgnoreCase
                        )
                    );
            }
            catch
            {
            }
            finally
            {
                certStore?.Close();
            }

            return null;

        }
    }
}
