/*
 * Carries one enabled flag; JsonPropertyName is a System.Text.Json attribute, which
 * Newtonsoft.Json does not read.
 */
using System.Text.Json.Serialization;

namespace UiPath.TestManagementHub.Platform.Abstractions.DTOs.LicenseResourceManager
{
    public class UserLicensingStatusDto
    {
        [JsonPropertyName("enabled")]
        public bool Enabled { get; set; }
    }
}
