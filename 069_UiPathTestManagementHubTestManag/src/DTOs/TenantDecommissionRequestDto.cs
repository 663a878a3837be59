/*
 * Request to decommission a tenant. The callback URL, organization, deletion time and hard-delete
 * flag are set once through the constructor, and their setters are private.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TenantDecommissionRequestDto
    {
        /// <summary>
        /// The false initializer runs first and is then overwritten by the constructor. The
        /// constructor is the only public way to build an instance.
        /// </summary>
        [JsonProperty("isHardDelete")]
        public bool IsHardDelete { get; private set; } = false;

        /// <summary>
        /// There is no parameterless constructor, so Json.NET deserializes through this one. It
        /// matches JSON keys to parameter names without regard to case, so callbackUrl reaches
        /// callBackUrl.
        /// </summary>
        public TenantDecommissionRequestDto(string callBackUrl, Guid organizationId, DateTime deletionTime, bool isHardDelete)
        {
            CallbackUrl = callBackUrl;
            OrganizationId = organizationId;
            DeletionTime = deletionTime;
            IsHardDelete = isHardDelete;
        }

        [JsonProperty("callbackUrl")]
        public string CallbackUrl { get; private set; }

        [JsonProperty("organizationId")]
        public Guid OrganizationId { get; private set; }

        [JsonProperty("deletionTime")]
        public DateTime DeletionTime { get; private set; }

        
    }
}
