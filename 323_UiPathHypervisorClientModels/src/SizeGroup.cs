/*
 * Names the size groups from XSmall to Large, serialized as their EnumMember strings. Integer
 * values rise in declaration order, from XSmall at 0 to Large at 3, so numeric comparisons between
 * groups hold only while this order is kept.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Microsoft.Rest;
using Microsoft.Rest.Serialization;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Defines values for SizeGroup.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum SizeGroup
    {
        [EnumMember(Value = "XSmall")]
        XSmall,
        [EnumMember(Value = "Small")]
        Small,
        [EnumMember(Value = "Medium")]
        Medium,
        [EnumMember(Value = "Large")]
        Large
    }
}
