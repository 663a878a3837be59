using System;
using System.Net;
using UiPath.Common.Resources;

namespace UiPath.Common.Validations
{
    public static class HostValidator
    {
        /// <summary>
        /// A domain is valid when it is a DNS name that resolves to at least one address.
        /// </summary>
        public static bool ValidateDomainName(string domain, ref LocalizedString errorMessage)
        {
            try
            {
                if (Uri.CheckHostName(domain?.Trim()) == UriHostNameType.Dns
                    && Dns.GetHostAddresses(domain.Trim()).Length > 0)
                {
                    errorMessage = LocalizedString.EmptyString;
                    return true;
                }
            }
            catch (Exception)
            {
                // A name that does not resolve is reported below.
            }

            errorMessage = Strings.GetInvalidDomainName(domain);
            return false;
        }
    }
}
