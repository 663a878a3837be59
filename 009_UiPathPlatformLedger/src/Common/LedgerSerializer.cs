/*
 * Wraps Newtonsoft.Json with catch-and-log error handling. The static Serialize does the work, and
 * the instance overload routes through it with the instance logger. Deserialize catches failures
 * the same way, and the generic subclass exposes it publicly for a fixed type.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using UiPath.Platform.Ledger.Interfaces;

namespace UiPath.Platform.Ledger.Common
{
    public class LedgerSerializer
    {
        public LedgerSerializer(ILogger logger = null)
        {
            Logger = logger ?? Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance;
        }
        protected ILogger Logger { get; }
        /// <summary>
        /// This field is mutable and not readonly. Reassigning it changes the defaults for every
        /// later call that passes no options.
        /// </summary>
        internal static JsonSerializerSettings DefaultSerializationOptions = new()
        {
            NullValueHandling = NullValueHandling.Ignore,
        };

        public static string Serialize(object entity, ILogger logger = null, JsonSerializerSettings? options = default)
        {
            try
            {
                var serializerOptions = options ?? DefaultSerializationOptions;
                return JsonConvert.SerializeObject(entity, Formatting.None, serializerOptions);
            }
            catch (JsonException ex)
            {
                // A JsonException is logged only when a logger is supplied, and the method then
                // returns an empty string instead of rethrowing.
                logger?.LogError("Failed to serialize entity {0} with exception {1}", entity.ToString(), ex);
            }
            return "";
        }

        public virtual string Serialize(object entity, JsonSerializerSettings? options = default)
        {
            return Serialize(entity, Logger, options);
        }

        protected virtual T? Deserialize<T>(string payload, JsonSerializerSettings? options = default)
        {
            try
            {
                var serializerOptions = options ?? DefaultSerializationOptions;
                return JsonConvert.DeserializeObject<T>(payload, serializerOptions);
            }
            catch (JsonException ex)
            {
                Logger.LogError("Failed to de-serialize payload {0} with exception {1}", payload, ex);
            }
            // On failure this returns default(T), so a null or zero result can mean either bad
            // input or an actual null payload.
            return default;
        }
    }

    public class LedgerSerializer<T> : LedgerSerializer
    {
        public LedgerSerializer(ILogger logger = null) : base(logger)
        {
        }

        public virtual T? Deserialize(string payload, JsonSerializerSettings? options = default) => base.Deserialize<T>(payload, options);
    }
}
