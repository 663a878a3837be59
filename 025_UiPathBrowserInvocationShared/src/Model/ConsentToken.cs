/*
 * Records a domain's consent with its issue time and expiry, both set from local time at
 * construction using the configured token lifetime. ConsentCode is marked JsonIgnore, so
 * Newtonsoft serialization leaves it out.
 */
using System;
using Newtonsoft.Json;
using UiPath.BrowserInvocation.Shared.Utilities;

namespace UiPath.BrowserInvocation.Shared.Model
{
    public class ConsentToken
    {
        public string Domain { get; set; }

        public DateTime IssuedDate { get; private set; }

        public DateTime Expiry { get; private set; }

        [JsonIgnore]
        public string ConsentCode { get; set; }

        public ConsentToken(string domain, string consentCode)
        {
            Domain = domain;
            ConsentCode = consentCode;
            IssuedDate = DateTime.Now;
            Expiry = ConfigUtility.GetTokenExpiryDate();
        }
    }
}
