using Microsoft.SystemForCrossDomainIdentityManagement;
using Microsoft.SystemForCrossDomainIdentityManagement.Schemas;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace UiPath.IdentityServer.Directory.SCIM.Read
{
    /// <summary>
    /// Serialization goes entirely through ScimExtendedSchemaConverter, so properties added here
    /// are read or written only if that converter handles them.
    /// </summary>
    [JsonConverter(typeof(ScimExtendedSchemaConverter))]
    public class Core2UserExtendedSchema : Core2EnterpriseUserBase
    {
        /// <summary>
        /// Ignored by Newtonsoft as all properties are read/written by specialized converter.
        /// </summary>
        [JsonIgnore]
        public IDictionary<string, object> ExtendedSchemaValues { get; set; }
    }
}
