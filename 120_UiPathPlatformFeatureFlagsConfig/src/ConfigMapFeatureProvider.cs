using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Platform.FeatureFlags.ConfigMap.Converters;
using UiPath.Platform.FeatureFlags.ConfigMap.Models;

namespace UiPath.Platform.FeatureFlags.ConfigMap
{
    /// <summary>
    /// Answers flags from the JSON flag definitions of a config map, read once at start. A flag that
    /// is off gives its off variation; one that is on gives the variation of the first rule whose
    /// clauses all match the request, else its on variation, else a variation picked by weight for
    /// the user. A flag, variation or value that is missing or of another kind gives the default.
    /// </summary>
    public class ConfigMapFeatureProvider : IConfigMapFeatureProvider
    {
        private readonly Dictionary<string, UiPathFeatureFlagBase> _flags = new(StringComparer.InvariantCultureIgnoreCase);
        private readonly InstanceSegmentationOptions _instanceOptions;
        private readonly EventLogger _eventLogger;

        public ConfigMapFeatureProvider(IOptions<ConfigMapProviderOptions> options, ILogger<ConfigMapFeatureProvider> logger, InstanceSegmentationOptions? instanceOptions = null)
        {
            _eventLogger = new EventLogger(logger);
            _instanceOptions = instanceOptions ?? new InstanceSegmentationOptions();
            Load(options.Value.Path);
        }

        public bool HasFeatureFlag(string key) => _flags.ContainsKey(key);

        public IEnumerable<KeyValuePair<string, string>> GetFeatureFlagsSnapshot(RequestSegmentationOptions requestOptions)
        {
            var snapshot = new List<KeyValuePair<string, string>>();
            var context = CreateContext(requestOptions);
            foreach (var flag in _flags.Values)
            {
                var value = Evaluate(flag, context);
                if (value != null)
                {
                    snapshot.Add(new KeyValuePair<string, string>(flag.key, value is JToken token ? token.ToString(Formatting.None) : Convert.ToString(value, CultureInfo.InvariantCulture)!));
                }
            }
            return snapshot;
        }

        public bool GetBool(string key, RequestSegmentationOptions requestOptions, bool defaultValue) => Get(key, requestOptions, defaultValue);

        public string GetString(string key, RequestSegmentationOptions requestOptions, string defaultValue) => Get(key, requestOptions, defaultValue);

        public int GetInt(string key, RequestSegmentationOptions requestOptions, int defaultValue) => Get(key, requestOptions, defaultValue);

        public string GetJson(string key, RequestSegmentationOptions requestOptions, string defaultValue)
            => Get<JToken?>(key, requestOptions, null)?.ToString(Formatting.None) ?? defaultValue;

        private T Get<T>(string key, RequestSegmentationOptions requestOptions, T defaultValue)
            => _flags.TryGetValue(key, out var flag) && Evaluate(flag, CreateContext(requestOptions)) is T value ? value : defaultValue;

        private void Load(string? path)
        {
            var files = Directory.Exists(path) ? Directory.GetFiles(path, "*.json").OrderBy(f => f, StringComparer.Ordinal).ToArray()
                : File.Exists(path) ? new[] { path! } : Array.Empty<string>();
            if (files.Length == 0)
            {
                _eventLogger.Log(LogLevel.Warning, "No feature flags found at {Path}", path);
            }

            var serializer = JsonSerializer.Create(new JsonSerializerSettings { Converters = { new CustomFeatureFlagConverter() } });
            foreach (var file in files)
            {
                try
                {
                    var token = JToken.Parse(File.ReadAllText(file));
                    foreach (var item in token is JArray array ? array.Children().ToArray() : new[] { token })
                    {
                        var flag = item.ToObject<UiPathFeatureFlagBase>(serializer)!;
                        _flags[flag.key] = flag;
                    }
                }
                catch (Exception ex)
                {
                    _eventLogger.Log(LogLevel.Error, ex, "Feature flags in {File} could not be read", file);
                }
            }
        }

        private object? Evaluate(UiPathFeatureFlagBase flag, FeatureContext context)
        {
            _eventLogger.Log(LogLevel.Debug, flag.key, context, EventLoggerAction.StartFeatureEvaluation);
            try
            {
                var variationName = flag.on
                    ? (flag.rules ?? Array.Empty<Rule>()).FirstOrDefault(rule => rule.clauses.All(clause => Matches(flag, clause, context)))?.variation ?? flag.defaults?.onVariation
                    : flag.defaults?.offVariation;
                var variations = Variations(flag);
                var variation = string.IsNullOrEmpty(variationName)
                    ? (flag.on ? ByWeight(flag.key, variations, context) : null)
                    : variations.FirstOrDefault(v => string.Equals(v.Name, variationName, StringComparison.InvariantCultureIgnoreCase));
                if (variation == null)
                {
                    _eventLogger.Log(LogLevel.Information, flag.key, context, EventLoggerAction.InfoFeatureEvaluation, $"no variation '{variationName}'");
                    return null;
                }

                _eventLogger.Log(LogLevel.Debug, flag.key, context, EventLoggerAction.SuccessFeatureEvaluation, $"variation '{variation.Name}'");
                return variation.Value;
            }
            catch (Exception ex)
            {
                _eventLogger.Log(LogLevel.Error, flag.key, context, EventLoggerAction.FailureFeatureEvaluation, ex.ToString());
                return null;
            }
            finally
            {
                _eventLogger.Log(LogLevel.Debug, flag.key, context, EventLoggerAction.EndFeatureEvaluation);
            }
        }

        private bool Matches(UiPathFeatureFlagBase flag, Clause clause, FeatureContext context)
        {
            var op = Operator.GetOpByName(clause.op);
            if (op == null)
            {
                _eventLogger.Log(LogLevel.Warning, flag.key, context, EventLoggerAction.InfoFeatureEvaluation, $"unknown operator '{clause.op}'");
                return false;
            }

            var value = context.GetValue(clause.attribute);
            if (value == null)
            {
                return false;
            }

            var result = op.EvalMethod(value, clause.values);
            return clause.negate ? !result : result;
        }

        private FeatureContext CreateContext(RequestSegmentationOptions? requestOptions)
        {
            requestOptions ??= new RequestSegmentationOptions();
            var context = new FeatureContext
            {
                OrganizationId = requestOptions.OrganizationId,
                RequestOptions = requestOptions,
                InstanceOptions = _instanceOptions,
            };
            context.AddCustomProperty("tenantId", requestOptions.TenantId);
            context.AddCustomProperty("organizationId", requestOptions.OrganizationId);
            context.AddCustomProperty("userId", requestOptions.UserId);
            context.AddCustomProperty("environment", _instanceOptions.Environment);
            context.AddCustomProperty("geoShortName", _instanceOptions.GeoShortName);
            context.AddCustomProperty("scaleUnitIndex", _instanceOptions.ScaleUnitIndex);
            context.AddCustomProperty("serviceName", _instanceOptions.ServiceName);
            context.AddCustomProperty("serviceInstanceId", _instanceOptions.ServiceInstanceId);
            foreach (var option in _instanceOptions.CustomOptions ?? new Dictionary<string, string>())
            {
                context.AddCustomProperty(option.Key, option.Value);
            }
            foreach (var option in requestOptions.CustomOptions ?? Enumerable.Empty<KeyValuePair<string, UiPathFFValue>>())
            {
                context.AddCustomProperty(option.Key, option.Value?.ToString()!);
            }
            return context;
        }

        private sealed record FlagVariation(string? Name, int Weight, object? Value);

        private static List<FlagVariation> Variations(UiPathFeatureFlagBase flag) => flag switch
        {
            UiPathBoolFeatureFlag f => f.variations.Select(v => new FlagVariation(v.name, v.weight, v.value)).ToList(),
            UiPathIntFeatureFlag f => f.variations.Select(v => new FlagVariation(v.name, v.weight, v.value)).ToList(),
            UiPathStringFeatureFlag f => f.variations.Select(v => new FlagVariation(v.name, v.weight, v.value)).ToList(),
            UiPathJsonFeatureFlag f => f.variations.Select(v => new FlagVariation(v.name, v.weight, v.value)).ToList(),
            _ => new List<FlagVariation>(),
        };

        /// <summary>
        /// The same user always lands in the same bucket of a flag; each variation takes a share of
        /// the buckets as large as its weight.
        /// </summary>
        private static FlagVariation? ByWeight(string key, List<FlagVariation> variations, FeatureContext context)
        {
            var total = variations.Sum(v => Math.Max(v.Weight, 0));
            if (total <= 0)
            {
                return null;
            }

            var hash = SHA256.HashData(Encoding.UTF8.GetBytes($"{key}.{context.RequestOptions?.UserId}"));
            var bucket = (int)(BitConverter.ToUInt32(hash, 0) % (uint)total);
            foreach (var variation in variations.Where(v => v.Weight > 0))
            {
                if (bucket < variation.Weight)
                {
                    return variation;
                }
                bucket -= variation.Weight;
            }
            return null;
        }
    }
}
