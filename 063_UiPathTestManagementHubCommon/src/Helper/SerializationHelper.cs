using System.Collections.Generic;
using System.IO;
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

        /// <summary>
        /// Reads a JSON document from the stream into T; the stream is left open.
        /// </summary>
        public static T Deserialize<T>(Stream stream)
        {
            using var reader = new StreamReader(stream, System.Text.Encoding.UTF8, true, 1024, leaveOpen: true);
            using var jsonReader = new JsonTextReader(reader);
            return JsonSerializer.CreateDefault().Deserialize<T>(jsonReader);
        }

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
