namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for TestJobDtoState. The sources name none of its values, so a value is sent as its number.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TestJobDtoState
    {
    }
}
