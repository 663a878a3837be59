/*
 * Describes a tenant license: the id of a host license, a creation time, a code, a map of
 * allowance counts and a record id. Every member is nullable and optional, and there is no
 * Validate method, so the class accepts any combination of missing values.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;
    using System;

        public partial class TenantLicenseDto
        {
            /// <summary>
            /// Initializes a new instance of the TenantLicenseDto class.
            /// </summary>
            public TenantLicenseDto()
            {
            }

            /// <summary>
            /// Initializes a new instance of the TenantLicenseDto class.
            /// </summary>
            public TenantLicenseDto(long? hostLicenseId = default(long?), System.DateTime? creationTime = default(System.DateTime?), string code = default(string), System.Collections.Generic.IDictionary<string, long?> allowed = default(System.Collections.Generic.IDictionary<string, long?>), long? id = default(long?))
            {
                // Each argument defaults to null. Omitted values therefore stay null, and
                // Newtonsoft.Json writes them as JSON null unless the serializer settings say
                // otherwise.
                HostLicenseId = hostLicenseId;
                CreationTime = creationTime;
                Code = code;
                Allowed = allowed;
                Id = id;
            }

            [JsonProperty(PropertyName = "HostLicenseId")]
            public long? HostLicenseId { get; set; }

            [JsonProperty(PropertyName = "CreationTime")]
            public System.DateTime? CreationTime { get; set; }

            [JsonProperty(PropertyName = "Code")]
            public string Code { get; set; }

            /// <summary>
            /// Maps a string key to a nullable count. A key may be present with a null value, which
            /// is different from the key being absent.
            /// </summary>
            [JsonProperty(PropertyName = "Allowed")]
            public System.Collections.Generic.IDictionary<string, long?> Allowed { get; set; }

            [JsonProperty(PropertyName = "Id")]
            public long? Id { get; set; }

        }
}
