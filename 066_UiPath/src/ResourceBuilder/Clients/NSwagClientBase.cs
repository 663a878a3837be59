/*
 * Configures the Json.NET settings of generated API clients so that they do not emit
 * reference-tracking metadata and so that they read and write enums as strings.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.ResourceBuilder.Clients;

public class NSwagClientBase : ClientBase
{
    public NSwagClientBase(ClientConfig configuration)
        : base(configuration)
    {
    }

    public static void UpdateJsonSerializerSettings(JsonSerializerSettings settings)
    {
        settings.PreserveReferencesHandling = PreserveReferencesHandling.None;
        settings.Converters.Add(new StringEnumConverter());
    }
}
