/*
 * JSON shapes for activation and allocation exchanges with the licensing server. Each JsonProperty
 * fixes the camelCase wire name independently of the C# property name. ActivationRequest is public
 * and serves as both the online activation payload and the content of the Base64 offline request,
 * and each response carries a single string.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace UiPath.Licensing.Library.Core.Models
{
    public class ActivationRequest
    {
        [JsonProperty(PropertyName = "licenseCode")]
        public string LicenseCode { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "metadata")]
        public IDictionary<string, string> Metadata { get; set; }

        [JsonProperty(PropertyName = "licensingModelData")]
        public IDictionary<string, string> LicensingModelData { get; set; }

        /// <summary>
        /// Filled from the library's bundle list, so it serializes as [] when bundles are ignored.
        /// </summary>
        [JsonProperty(PropertyName = "supportedBundles")]
        public List<string> SupportedBundles { get; set; }

        [JsonProperty(PropertyName = "supportedSubscriptionCodesRegex")]
        public string SupportedSubscriptionCodesRegex { get; set; }
    }

    internal class ActivationResponse
    {
        /// <summary>
        /// The token that SecurityHelper verifies and decodes into LicenseInfo.
        /// </summary>
        [JsonProperty(PropertyName = "activationData")]
        public string ActivationData { get; set; }
    }

    internal class AllocationRequest
    {
        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }
    }

    internal class AllocationResponse
    {
        [JsonProperty(PropertyName = "licenseCode")]
        public string LicenseCode { get; set; }
    }
}
