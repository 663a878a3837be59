/*
 * Holds the resource type of a default-store action as the JSON field "resourceType", and converts
 * that enum to and from its wire strings.
 */
using Microsoft.Rest;
using Newtonsoft.Json;
namespace UiPath.Web.Client19_10.Models
{
    public class DefaultStoreActionParameters
    {
        public DefaultStoreActionParameters()
        {
        }
        /// <summary>
        /// Validate does nothing, so any enum value, including one with no wire string, passes
        /// unchecked.
        /// </summary>
        public DefaultStoreActionParameters(DefaultStoreActionParametersEnum resourceType)
        {
            ResourceType = resourceType;
        }

        [JsonProperty(PropertyName = "resourceType")]
        public DefaultStoreActionParametersEnum ResourceType { get; set; }

        public virtual void Validate()
        {
        }
    }
    internal static class DefaultStoreActionParametersEnumEnumExtension
    {
        /// <summary>
        /// A null input stays null; any other value is handed to the non-nullable overload.
        /// </summary>
        internal static string ToSerializedValue(this DefaultStoreActionParametersEnum? value)
        {
            return value == null ? null : value.Value.ToSerializedValue();
        }

        /// <summary>
        /// Only the two listed members have a string, and any other numeric value of the enum falls
        /// through to null.
        /// </summary>
        internal static string ToSerializedValue(this DefaultStoreActionParametersEnum value)
        {
            switch (value)
            {
                case DefaultStoreActionParametersEnum.AssetCredential:
                    return "AssetCredential";
                case DefaultStoreActionParametersEnum.RobotCredential:
                    return "RobotCredential";
            }
            return null;
        }

        /// <summary>
        /// The match is exact and case-sensitive, so "assetcredential", an unknown name or a null
        /// string all yield null rather than throwing.
        /// </summary>
        internal static DefaultStoreActionParametersEnum? ParseDefaultStoreActionParametersEnum(this string value)
        {
            switch (value)
            {
                case "AssetCredential":
                    return DefaultStoreActionParametersEnum.AssetCredential;
                case "RobotCredential":
                    return DefaultStoreActionParametersEnum.RobotCredential;
            }
            return null;
        }
    }
}
