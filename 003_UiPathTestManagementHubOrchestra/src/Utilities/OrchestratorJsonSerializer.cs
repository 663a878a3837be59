/*
 * Keeps one set of Json.NET settings for Orchestrator traffic, with UTC time zone handling, ISO
 * dates and null members skipped. Its extension methods read an HTTP response or a string into a
 * typed object, and write any object back to JSON, all with those settings.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Exceptions;

namespace UiPath.TestManagementHub.Orchestrator.Api.Utilities
{
    public static class OrchestratorJsonSerializer
    {
        public static readonly JsonSerializerSettings OrchestratorJsonSettings = new JsonSerializerSettings
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            NullValueHandling = NullValueHandling.Ignore
        };

        /// <summary>
        /// Built once from the shared settings, so the streaming response path matches the
        /// string-based methods.
        /// </summary>
        private static readonly JsonSerializer DefaultSerializer = JsonSerializer.CreateDefault(OrchestratorJsonSettings);

        public static async Task<T> Deserialize<T>(this HttpResponseMessage response)
        {
            try
            {
                // Reads the body as a stream through a JsonTextReader instead of loading it into
                // one string first.
                using var stream = await response.Content.ReadAsStreamAsync();
                using var reader = new StreamReader(stream);
                using var jsonReader = new JsonTextReader(reader);
                return DefaultSerializer.Deserialize<T>(jsonReader);
            }
            catch (Exception e)
            {
                // Reads the body again as text, so the thrown exception carries the raw response
                // with the URI, status code and inner error.
                var responseBody = await response.Content.ReadAsStringAsync();
                throw new HttpClientApiException($"JSON deserialization of HTTP response failed for URI {response.RequestMessage.RequestUri} " +
                                                $"with status {response.StatusCode}", response.StatusCode, e, responseBody, false);
            }
        }

        public static T Deserialize<T>(this string text)
        {
            // A null string gives default(T), which is null for reference types and zero for
            // numbers, instead of an exception.
            if (text == null)
            {
                return default;
            }

            return JsonConvert.DeserializeObject<T>(text, OrchestratorJsonSettings);
        }

        public static string Serialize(this object obj)
        {
            return JsonConvert.SerializeObject(obj, OrchestratorJsonSettings);
        }
    }

}
