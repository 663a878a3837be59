/*
 * Newtonsoft converter that turns a SCIM user JSON object into Core2UserExtendedSchema and can
 * write such values back as nested JSON. Reading deserializes the object as an enterprise user and
 * copies it into the extended type with AutoMapper. It then flattens the raw JSON and keeps only
 * the extension-prefixed paths in a dictionary. Writing strips the prefix and unflattens the
 * dictionary.
 */
using AutoMapper;
using JsonFlatten;
using Microsoft.SystemForCrossDomainIdentityManagement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.IdentityServer.Directory.SCIM.Read
{
    /// <summary>
    /// The SDK does not natively support extended schemas. This class is used to convert and unconvert extended schemas
    /// into a dictionary and vice versa.
    /// </summary>
    internal class ScimExtendedSchemaConverter : JsonConverter
    {
        private const string ExtendedPrefix = "urn:ietf:params:scim:schemas:extension:";

        /// <summary>
        /// Built once and shared by every read; Schemas is left unmapped on the target.
        /// </summary>
        private static readonly Mapper ExtendedUserMapper = new Mapper(new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<Core2EnterpriseUser, Core2UserExtendedSchema>()
                .ForMember(x => x.Schemas, m => m.Ignore());
        }));

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(JObject);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                var jobj = JObject.Load(reader);

                var withoutExtensions = JsonConvert.DeserializeObject<Core2EnterpriseUser>(jobj.ToString());

                var extendedUser = ExtendedUserMapper.Map<Core2EnterpriseUser, Core2UserExtendedSchema>(withoutExtensions);

                extendedUser.ExtendedSchemaValues = new Dictionary<string, object>();

                // Bracket quoting is stripped from the flattened paths so they can be compared
                // with the plain prefix. ToDictionary throws if two paths reduce to the same key,
                // and that exception is not one of the caught types.
                var extraProps = jobj.Flatten(true)
                    .ToDictionary(x => x.Key.Replace("['", string.Empty).Replace("']", string.Empty), x => x.Value)
                    .Where(x => x.Key.StartsWith(ExtendedPrefix));

                foreach (var extraProp in extraProps)
                {
                    extendedUser.ExtendedSchemaValues.TryAdd(extraProp.Key, extraProp.Value);
                }

                return extendedUser;

            }
            catch (Exception ex) when (ex is AutoMapperMappingException || ex is JsonException)
            {
                // Mapping or JSON failures give null instead of throwing.
                return null;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Any value that is not a string-keyed dictionary produces no output at all.
            if (value is not IDictionary<string, object> dictValue)
                return;

            // Removes the prefix together with the dot after it, then rebuilds nested objects from
            // the dotted keys.
            var j = dictValue
                .ToDictionary(x => x.Key.Replace("urn:ietf:params:scim:schemas:extension:.", ""), x => x.Value)
                .Unflatten();
             
            j.WriteTo(writer);
        }
    }

}
