/*
 * Provides the Newtonsoft.Json settings used for default serialization, with camelCase property
 * names, UTC date handling and ignored reference loops, exposed through one shared static
 * instance.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UiPath.TestManagementHub.Common.Serialization;

public class SerializationSettings:ISerializationSettings
{
    static SerializationSettings iNSTANCE = new SerializationSettings();
    public static SerializationSettings GetInstance()
    {
        return iNSTANCE;
    }



    public JsonSerializerSettings LoadDefaultSettings()
    {
        // A new settings object is built on each call, so a caller that changes it does not affect
        // other callers.
        var settings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy()
            },
            DateTimeZoneHandling = DateTimeZoneHandling.Utc
        };


        return settings;
    }
}
