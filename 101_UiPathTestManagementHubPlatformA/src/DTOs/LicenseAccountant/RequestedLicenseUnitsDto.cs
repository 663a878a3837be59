/*
 * Wraps a collection of license unit names, which Newtonsoft.Json serializes under the key
 * licenseUnits.
 */
namespace UiPath.TestManagementHub.Platform.Abstractions.DTOs.LicenseAccountant
{
    using Newtonsoft.Json;
    using System.Collections.Generic;
    public class RequestedLicenseUnitsDto
    {
        [JsonProperty("licenseUnits")]
        public ICollection<string> LicenseUnits { get; set; }
    }
}
