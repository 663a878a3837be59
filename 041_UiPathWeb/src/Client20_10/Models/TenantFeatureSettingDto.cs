/*
 * Holds one named feature setting for one tenant as a Name/Value string pair, with the tenant's
 * id, an optional tenant name and an optional record id. Validate requires Name and Value to be
 * non-null and checks nothing else.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

        public partial class TenantFeatureSettingDto
        {
            /// <summary>
            /// Initializes a new instance of the TenantFeatureSettingDto class.
            /// </summary>
            public TenantFeatureSettingDto()
            {
            }

            /// <summary>
            /// Initializes a new instance of the TenantFeatureSettingDto class.
            /// </summary>
            public TenantFeatureSettingDto(int tenantId, string name, string value, string tenantName = default(string), long? id = default(long?))
            {
                TenantId = tenantId;
                Name = name;
                Value = value;
                TenantName = tenantName;
                Id = id;
            }

            /// <summary>
            /// TenantId is a non-nullable int, so the parameterless constructor leaves it at 0.
            /// Validate does not reject 0, and it is serialized like any other value.
            /// </summary>
            [JsonProperty(PropertyName = "TenantId")]
            public int TenantId { get; set; }

            [JsonProperty(PropertyName = "Name")]
            public string Name { get; set; }

            [JsonProperty(PropertyName = "Value")]
            public string Value { get; set; }

            [JsonProperty(PropertyName = "TenantName")]
            public string TenantName { get; set; }

            [JsonProperty(PropertyName = "Id")]
            public long? Id { get; set; }

            /// <summary>
            /// Validate the object.
            /// </summary>
            /// <exception cref="ValidationException">
            /// Thrown if validation fails
            /// </exception>
            public virtual void Validate()
            {
                // Name is checked before Value. When both are missing, the exception names Name.
                if (Name == null)
                {
                    throw new ValidationException(ValidationRules.CannotBeNull, "Name");
                }
                if (Value == null)
                {
                    throw new ValidationException(ValidationRules.CannotBeNull, "Value");
                }
            }
        }
}
