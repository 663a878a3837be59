/*
 * Holds the result of starting a license session: user and account ids as strings, an
 * external-license flag and a license token.
 */
namespace UiPath.TestManagementHub.Platform.Abstractions.DTOs.LicenseAccountant
{
    using Newtonsoft.Json;
    public class UserLicenseResponseDto
    {
        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("accountId")]
        public string AccountId { get; set; }

        [JsonProperty("externalLicense")]
        public bool ExternalLicense { get; set; }

        /// <summary>
        /// Mapped from the snake_case key license_token, unlike the camelCase keys beside it.
        /// </summary>
        [JsonProperty("license_token")]
        public string LicenseToken { get; set; }
    }
}
