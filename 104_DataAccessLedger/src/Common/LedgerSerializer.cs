/*
 * Converts one type T to and from compact JSON with Newtonsoft.Json. Both methods use the settings
 * passed in, or shared defaults when none are given. A JsonException is logged through the
 * optional logger rather than thrown, while other exceptions still propagate.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace DataAccess.Ledger.Common
{
    public class LedgerSerializer<T>
    {
        /// <summary>
        /// One instance per T, shared by all serializers of that T; null properties are dropped, so
        /// A = 1, B = null serializes as {"A":1}.
        /// </summary>
        private static readonly JsonSerializerSettings _defaultSerializationOptions = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore
        };

        private readonly ILogger _logger;

        public LedgerSerializer(ILogger logger)
        {
            _logger = logger;
        }

        public string Serialize(T entity, JsonSerializerSettings options = null)
        {
            try
            {
                var serializationOptions = options == null ? _defaultSerializationOptions : options;
                                
                return JsonConvert.SerializeObject(entity, Formatting.None, serializationOptions);                
            }
            catch (JsonException exception)
            {
                _logger?.LogError("Failed to serialize entity {0} with exception {1}", entity.ToString(), exception);
            }

            // Reached only after a JsonException was logged.
            return "";
        }

        public T DeSerialize(string payload, JsonSerializerSettings options = null)
        {
            try
            {
                var deserializationOptions = options == null ? _defaultSerializationOptions : options;
                
                return JsonConvert.DeserializeObject<T>(payload, deserializationOptions);
            }
            catch (JsonException exception)
            {
                _logger?.LogError("Failed to de-serialize payload {0} with exception {1}", payload, exception);
            }

            // Reached only after a JsonException; default is null for reference types.
            return default;
        }
    }
}
