/*
 * Holds the data a feature is evaluated against: an organization id, request and instance options,
 * and string-keyed custom properties. Only internal code can add properties, and anyone can read
 * them by name. Equality looks only at the request options' user id, so two contexts for the same
 * user are equal, and so are two contexts that both have no request options.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Platform.FeatureFlags.ConfigMap
{
    public class FeatureContext : IEquatable<FeatureContext>
    {
        private readonly Dictionary<string, UiPathFFValue> _customProperties = new();
        public string? OrganizationId { get; set; }
        public IReadOnlyDictionary<string, UiPathFFValue> CustomProperties => _customProperties;
        public RequestSegmentationOptions? RequestOptions { get; internal set; }
        public InstanceSegmentationOptions? InstanceOptions { get; internal set; }

        public bool Equals(FeatureContext? other)
        {
            return RequestOptions?.UserId == other?.RequestOptions?.UserId;
        }

        public UiPathFFValue? GetValue(string propertyName)
        {
            // A name that was never added gives null.
            _customProperties.TryGetValue(propertyName, out UiPathFFValue? value);
            return value;
        }
        
        internal void AddCustomProperty(string key, string value)
        {
            // An empty key or value is dropped, not stored. A repeated key replaces the earlier
            // value instead of throwing on Add.
            if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value))
            {
                return;
            }
            if (_customProperties.ContainsKey(key))
            {
                _customProperties[key] = UiPathFFValue.Of(value);
            }
            else
            {
                _customProperties.Add(key, UiPathFFValue.Of(value));
            }
        }
    }
}
