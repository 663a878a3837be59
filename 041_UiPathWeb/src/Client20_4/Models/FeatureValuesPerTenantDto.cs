namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// Feature settings grouped under one tenant id. Both members may be null.
    /// </summary>
    public class FeatureValuesPerTenantDto
    {
        /// <summary>
        /// Initializes a new instance of the FeatureValuesPerTenantDto class.
        /// </summary>
        public FeatureValuesPerTenantDto() { }

        /// <summary>
        /// Initializes a new instance of the FeatureValuesPerTenantDto class.
        /// </summary>
        public FeatureValuesPerTenantDto(int? tenantId = default(int?), System.Collections.Generic.IList<FeatureSettingDto> featureSettings = default(System.Collections.Generic.IList<FeatureSettingDto>))
        {
            TenantId = tenantId;
            FeatureSettings = featureSettings;
        }
        [JsonProperty(PropertyName = "TenantId")]
        public int? TenantId { get; set; }

        [JsonProperty(PropertyName = "FeatureSettings")]
        public System.Collections.Generic.IList<FeatureSettingDto> FeatureSettings { get; set; }

    }
}
