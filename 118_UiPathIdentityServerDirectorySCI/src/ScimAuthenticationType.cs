/*
 * Lists the SCIM authentication modes, which are serialized by name rather than by number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.IdentityServer.Directory.SCIM.Read
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ScimAuthenticationType
    {
        None,
        Basic,
        Bearer,
    }
}
