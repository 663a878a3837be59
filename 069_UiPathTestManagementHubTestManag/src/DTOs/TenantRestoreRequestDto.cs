/*
 * Request to restore a tenant, carrying the callback URL, organization, update time and a status
 * string. All four are set once through the constructor and have private setters.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TenantRestoreRequestDto
    {
        /// <summary>
        /// This is the only constructor, so Json.NET deserializes through it, matching JSON keys to
        /// parameter names.
        /// </summary>
        public TenantRestoreRequestDto(string callbackUrl, Guid organizationId, DateTime updatedTime, string status)
        {
            CallbackUrl = callbackUrl;
            OrganizationId = organizationId;
            UpdatedTime = updatedTime;
            Status = status;
        }

        [JsonProperty("callbackUrl")]
        public string CallbackUrl { get; private set; }

        [JsonProperty("organizationId")]
        public Guid OrganizationId { get; private set; }

        [JsonProperty("updatedTime")]
        public DateTime UpdatedTime { get; private set; }

        [JsonProperty("status")]
        public string Status { get; private set; }
    }
}
