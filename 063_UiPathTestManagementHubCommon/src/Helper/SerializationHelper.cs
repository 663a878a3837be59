using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UiPath.TestManagementHub.Common.Helper
{
    public static class SerializationHelper
    {
        /// <summary>
        /// Serializes the object to JSON, leaving out the members named in the list (CLR names).
        /// </summary>
        public static string SerializeObject(object value, IEnumerable<string> propertiesToExclude)
            => JsonConvert.SerializeObject(value, new JsonSerializerSettings
            {
                ContractResolver = new ExcludingContractResolver(propertiesToExclude?.ToList() ?? new List<string>())
            });

        private sealed class ExcludingContractResolver : DefaultContractResolver
        {
            private readonly List<string> _propertiesToExclude;

            public ExcludingContractResolver(List<string> propertiesToExclude) => _propertiesToExclude = propertiesToExclude;

            protected override JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                if (_propertiesToExclude.Contains(member.Name))
                {
                    property.ShouldSerialize = _ => false;
                }

                return property;
            }
        }
    }
}
