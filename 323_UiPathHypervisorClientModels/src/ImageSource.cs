/*
 * Defines where an image comes from and converts it to and from its JSON string. The enum
 * serializes through StringEnumConverter as "UiPath" or "External". The internal extensions give
 * the same mapping by hand and return null for a null or unknown input instead of throwing.
 */
using System.Runtime;
using System.Runtime.Serialization;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Defines values for ImageSource.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ImageSource
    {
        [EnumMember(Value = "UiPath")]
        UiPath = 0,
        [EnumMember(Value = "External")]
        External = 1
    }
    internal static partial class ImageSourceEnumExtension
    {
        internal static string ToSerializedValue(this ImageSource? value)
        {
            // Null passes through as null; otherwise the switch below supplies the string.
            return value == null ? null : ((ImageSource)value).ToSerializedValue();
        }

        internal static string ToSerializedValue(this ImageSource value)
        {
            switch( value )
            {
                case ImageSource.UiPath:
                    return "UiPath";
                case ImageSource.External:
                    return "External";
                    // An undefined numeric value, such as (ImageSource)2, returns null.
                    default : return null;
            }
        }

        internal static ImageSource? ParseImageSource(this string value)
        {
            // The match is exact and case-sensitive, so "external" returns null.
            switch( value )
            {
                case "UiPath":
                    return ImageSource.UiPath;
                case "External":
                    return ImageSource.External;
                default: return default(ImageSource?);
            }
        }
    }
}
