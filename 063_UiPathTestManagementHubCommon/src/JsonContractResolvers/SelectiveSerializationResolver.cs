/*
 * Json.NET contract resolver that serializes only the properties whose member names appear in the
 * supplied list and suppresses every other property, whatever its attributes say.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.TestManagementHub.Common.JsonContractResolvers
{
    public sealed class SelectiveSerializationResolver : DefaultContractResolver
    {
        private readonly IEnumerable<string> _propertiesToInclude;

        /// <summary>
        /// A null list, the default, makes every property skip serialization, so the output is an
        /// empty object.
        /// </summary>
        public SelectiveSerializationResolver(IEnumerable<string> propertiesToInclude = null)
        {
            _propertiesToInclude = propertiesToInclude;
        }
        protected override JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);

            // Matching uses the CLR member name, not a JSON name set by attributes or a naming
            // strategy.
            if (_propertiesToInclude?.Contains(member.Name) is true)
            {
                property.ShouldSerialize = _ => true;
            }
            else
            {
                property.ShouldSerialize = _ => false;
            }

            return property;
        }
    }
}
