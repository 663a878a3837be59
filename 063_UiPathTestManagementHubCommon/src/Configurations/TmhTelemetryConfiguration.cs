/*
 * Holds telemetry settings deserialized from JSON with Newtonsoft: switches for business and
 * technical telemetry, provider name and key, static properties, performance counter definitions,
 * and sampling, transmission and module flags. Most defaults live in private constants that are
 * reused by [DefaultValue] with Populate handling and by property initializers, so a missing JSON
 * key and a new instance agree. ProviderType turns the Provider string into an enum with a
 * fallback. ShouldSerializePerfCounters drops an empty list when writing, and IsEmptyOrDefault
 * reports whether any compared setting differs from its default.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.Common.Configurations
{
    [Serializable]
    public class TmhTelemetryConfiguration
    {
        private const bool BusinessTelemetryEnabledDefaultValue = false;
        /// <summary>
        /// Null default; BusinessTelemetryKey needs no initializer because an unset string is
        /// already null, and Populate writes this same null when the key is absent.
        /// </summary>
        private const string BusinessTelemetryKeyDefaultValue = null;
        private const bool TechnicalTelemetryEnabledDefaultValue = false;
        private const bool EnabledDefaultValue = false;
        private const string ApplicationNameDefaultValue = "TestManager";
        private const string FilteredTypesDefaultValue = "";
        private const bool EnableAdaptiveSamplingDefaultValue = false;
        /// <summary>
        /// A semicolon-separated list; IsEmptyOrDefault compares it by exact string equality, so
        /// reordering these four names counts as a change.
        /// </summary>
        private const string AdaptiveSamplingExcludedTypesDefaultValue = "Trace;Exception;Dependency;Request";
        private const int MaxTransmissionSenderCapacityDefaultValue = 50;
        /// <summary>
        /// 25 * 1024 * 1024 evaluates to 26,214,400 at compile time.
        /// </summary>
        private const int MaxTransmissionBufferCapacityDefaultValue = 1024 * 1024 * 25;
        private const bool EnableQuickPulseMetricStreamDefaultValue = true;
        private const bool EnablePerformanceCounterCollectionModuleDefaultValue = false;
        private const bool AddAutoCollectedMetricExtractorDefaultValue = false;
        private const bool EnableDependencyTrackingTelemetryModuleDefaultValue = true;
        private const bool EnableSqlCommandTextInstrumentationDefaultValue = true;
        private const bool EnableEventCounterCollectionModuleDefaultValue = false;

        [JsonProperty("BusinessTelemetryEnabled", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(BusinessTelemetryEnabledDefaultValue)]
        public bool BusinessTelemetryEnabled { get; set; } = BusinessTelemetryEnabledDefaultValue;

        [JsonProperty("BusinessTelemetryKey", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(BusinessTelemetryKeyDefaultValue)]
        public string BusinessTelemetryKey { get; set; }

        [JsonProperty("TechnicalTelemetryEnabled", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(TechnicalTelemetryEnabledDefaultValue)]
        public bool TechnicalTelemetryEnabled { get; set; } = TechnicalTelemetryEnabledDefaultValue;

        /// <summary>
        /// Enabled and ApplicationName have no initializer; the constructor sets them, so a new
        /// instance still gets false and the constant name.
        /// </summary>
        [JsonProperty("Enabled", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(EnabledDefaultValue)]
        public bool Enabled { get; set; }

        [JsonProperty("ApplicationName", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(ApplicationNameDefaultValue)]
        public string ApplicationName { get; set; }

        /// <summary>
        /// Enum.TryParse here is case-sensitive, so a null Provider or a name that does not exactly
        /// match a member yields AppInsights. A numeric string such as "7" parses even if no member
        /// has that value. JsonIgnore keeps this computed value out of the JSON, leaving Provider
        /// as the stored form.
        /// </summary>
        [JsonIgnore]
        public TelemetryProviderType ProviderType
            => Enum.TryParse<TelemetryProviderType>(Provider, out var type)
               ? type
               : TelemetryProviderType.AppInsights;

        /// <summary>
        /// NullValueHandling.Ignore leaves Key, Provider, StaticProperties and ProcessorSettings
        /// out of serialized JSON while they are null.
        /// </summary>
        [JsonProperty("Key", NullValueHandling = NullValueHandling.Ignore)]
        public string Key { get; set; }

        [JsonProperty("Provider", NullValueHandling = NullValueHandling.Ignore)]
        public string Provider { get; set; }

        [JsonProperty("StaticProperties", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, string> StaticProperties { get; set; }

        /// <summary>
        /// Starts as an empty list so that Count can be read without a null check; with
        /// Newtonsoft's default object creation handling, items from JSON are added to this
        /// existing list.
        /// </summary>
        [JsonProperty("PerfCounters")]
        public List<PerfCounterDefinition> PerfCounters { get; set; } = new();

        /// <summary>
        /// Newtonsoft calls this method by its ShouldSerialize naming convention. A null list gives
        /// null &gt; 0, which is false, so both null and empty lists are left out of the output.
        /// </summary>
        public bool ShouldSerializePerfCounters() => PerfCounters?.Count > 0;

        [JsonProperty("ProcessorSettings", NullValueHandling = NullValueHandling.Ignore)]
        public TelemetryProcessorSettings ProcessorSettings { get; set; }

        /// <summary>
        /// IsEmptyOrDefault treats null, empty or whitespace-only text as default here, which is
        /// looser than the exact comparison used for the sampling exclusions.
        /// </summary>
        [JsonProperty("FilteredTypes", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(FilteredTypesDefaultValue)]
        public string FilteredTypes { get; set; } = FilteredTypesDefaultValue;

        [JsonProperty("EnableAdaptiveSampling", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(EnableAdaptiveSamplingDefaultValue)]
        public bool EnableAdaptiveSampling { get; set; } = EnableAdaptiveSamplingDefaultValue;

        [JsonProperty("AdaptiveSamplingExcludedTypes", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(AdaptiveSamplingExcludedTypesDefaultValue)]
        public string AdaptiveSamplingExcludedTypes { get; set; } = AdaptiveSamplingExcludedTypesDefaultValue;

        [JsonProperty("MaxTransmissionSenderCapacity", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(MaxTransmissionSenderCapacityDefaultValue)]
        public int MaxTransmissionSenderCapacity { get; set; } = MaxTransmissionSenderCapacityDefaultValue;

        [JsonProperty("MaxTransmissionBufferCapacity", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(MaxTransmissionBufferCapacityDefaultValue)]
        public int MaxTransmissionBufferCapacity { get; set; } = MaxTransmissionBufferCapacityDefaultValue;

        /// <summary>
        /// The default is true, so IsEmptyOrDefault requires this flag, dependency tracking and SQL
        /// command text instrumentation to be true rather than false.
        /// </summary>
        [JsonProperty("EnableQuickPulseMetricStream", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(EnableQuickPulseMetricStreamDefaultValue)]
        public bool EnableQuickPulseMetricStream { get; set; } = EnableQuickPulseMetricStreamDefaultValue;

        [JsonProperty("EnablePerformanceCounterCollectionModule", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(EnablePerformanceCounterCollectionModuleDefaultValue)]
        public bool EnablePerformanceCounterCollectionModule { get; set; } =
            EnablePerformanceCounterCollectionModuleDefaultValue;

        [JsonProperty("AddAutoCollectedMetricExtractor", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(AddAutoCollectedMetricExtractorDefaultValue)]
        public bool AddAutoCollectedMetricExtractor { get; set; } = AddAutoCollectedMetricExtractorDefaultValue;

        [JsonProperty("EnableDependencyTrackingTelemetryModule", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(EnableDependencyTrackingTelemetryModuleDefaultValue)]
        public bool EnableDependencyTrackingTelemetryModule { get; set; } =
            EnableDependencyTrackingTelemetryModuleDefaultValue;

        [JsonProperty("EnableSqlCommandTextInstrumentation", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(EnableSqlCommandTextInstrumentationDefaultValue)]
        public bool EnableSqlCommandTextInstrumentation { get; set; } = EnableSqlCommandTextInstrumentationDefaultValue;

        [JsonProperty("EnableEventCounterCollectionModule", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(EnableEventCounterCollectionModuleDefaultValue)]
        public bool EnableEventCounterCollectionModule { get; set; } = EnableEventCounterCollectionModuleDefaultValue;

        /// <summary>
        /// Sets the two properties that lack initializers; when the JSON key is absent, Populate
        /// later assigns the same values during deserialization.
        /// </summary>
        public TmhTelemetryConfiguration()
        {
            ApplicationName = ApplicationNameDefaultValue;
            Enabled = false;
        }

        /// <summary>
        /// Compares every setting except ApplicationName and BusinessTelemetryKey, so changing
        /// either of those alone still returns true. A PerfCounters list with one entry, or
        /// Provider set to any text, returns false.
        /// </summary>
        public bool IsEmptyOrDefault() => !BusinessTelemetryEnabled
                                          && !TechnicalTelemetryEnabled
                                          && !Enabled
                                          && Key == null
                                          && Provider == null
                                          && StaticProperties == null
                                          && PerfCounters.Count == 0
                                          && string.IsNullOrWhiteSpace(FilteredTypes)
                                          && !EnableAdaptiveSampling
                                          && AdaptiveSamplingExcludedTypes == AdaptiveSamplingExcludedTypesDefaultValue
                                          && MaxTransmissionSenderCapacity == MaxTransmissionSenderCapacityDefaultValue
                                          && MaxTransmissionBufferCapacity == MaxTransmissionBufferCapacityDefaultValue
                                          && ProcessorSettings == null
                                          && EnableQuickPulseMetricStream
                                          && !EnablePerformanceCounterCollectionModule
                                          && !AddAutoCollectedMetricExtractor
                                          && EnableDependencyTrackingTelemetryModule
                                          && EnableSqlCommandTextInstrumentation
                                          && !EnableEventCounterCollectionModule;

        /// <summary>
        /// One counter named by a source string and a counter string; Populate has no
        /// [DefaultValue] here, so a missing key leaves null.
        /// </summary>
        public class PerfCounterDefinition
        {
            [JsonProperty("SourceName", DefaultValueHandling = DefaultValueHandling.Populate)]
            public string SourceName { get; set; }

            [JsonProperty("CounterName", DefaultValueHandling = DefaultValueHandling.Populate)]
            public string CounterName { get; set; }
        }
    }
}
