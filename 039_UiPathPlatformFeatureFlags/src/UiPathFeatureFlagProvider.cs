/*
 * Merges two feature-flag sources, ldFeatureProvider and gitOpsFeatureProvider, behind one
 * IFeatureProvider. A switch flag, read from ldFeatureProvider with false as its default, decides
 * the mode. When the switch is on, ldFeatureProvider answers alone. Otherwise
 * gitOpsFeatureProvider values take precedence over ldFeatureProvider values for the same key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Options;
using UiPath.Platform.FeatureFlags.ConfigMap;
using UiPath.Platform.FeatureFlags.LaunchDarkly;

namespace UiPath.Platform.FeatureFlags;

public class UiPathFeatureFlagProvider(ILaunchDarklyFeatureProvider ldFeatureProvider, IConfigMapFeatureProvider gitOpsFeatureProvider) : IFeatureProvider
{
    public readonly string UseLaunchDarklyFeatureName = "ForceLaunchDarkly";          // must be PascalCased like other FF, to avoid conflicts with ED consts

    /// <summary>
    /// Replaces the default switch key with SkipConfigMapProviderFeatureKey from the options.
    /// </summary>
    public UiPathFeatureFlagProvider(ILaunchDarklyFeatureProvider ldFeatureProvider, IConfigMapFeatureProvider gitOpsFeatureProvider, IOptions<ConfigMapProviderOptions> cfgProviderOptions) : this(ldFeatureProvider, gitOpsFeatureProvider)
        => UseLaunchDarklyFeatureName = cfgProviderOptions.Value.SkipConfigMapProviderFeatureKey;

    public IEnumerable<KeyValuePair<string, string>> GetFeatureFlagsSnapshot(RequestSegmentationOptions requestOptions)
    {
        var ldFeatureFlags = ldFeatureProvider.GetFeatureFlagsSnapshot(requestOptions);
        // The ld snapshot is read before the switch is checked, so it is used in both modes.
        if (ForceUseLaunchDarkly(requestOptions))
        {
            return ldFeatureFlags;
        }

        var gitOpsFeatureFlags = gitOpsFeatureProvider.GetFeatureFlagsSnapshot(requestOptions);
        // Concat places the gitOps pairs first, and group.First() keeps the first pair for each
        // key, so the gitOps value wins a clash. For example, gitOps Foo=true and ld foo=false
        // yield Foo=true, because keys are compared ignoring case.
        var featureFlags = gitOpsFeatureFlags
            .Concat(ldFeatureFlags)
            .GroupBy(pair => pair.Key, StringComparer.InvariantCultureIgnoreCase) // should take care of case sensitivity
            .Select(group => group.First());

        // The sequence is lazy, so the grouping only runs when the caller enumerates it.
        return featureFlags;
    }

    /// <summary>
    /// Uses ldFeatureProvider when the switch is on or gitOpsFeatureProvider lacks the key, and
    /// uses the gitOps value otherwise. The other getters below follow the same rule.
    /// </summary>
    public bool GetBool(string key, RequestSegmentationOptions requestOptions, bool defaultValue)
        => ForceUseLaunchDarkly(requestOptions) || !gitOpsFeatureProvider.HasFeatureFlag(key)
            ? ldFeatureProvider.GetBool(key, requestOptions, defaultValue)
            : gitOpsFeatureProvider.GetBool(key, requestOptions, defaultValue);

    public string GetString(string key, RequestSegmentationOptions requestOptions, string defaultValue)
        => ForceUseLaunchDarkly(requestOptions) || !gitOpsFeatureProvider.HasFeatureFlag(key)
            ? ldFeatureProvider.GetString(key, requestOptions, defaultValue)
            : gitOpsFeatureProvider.GetString(key, requestOptions, defaultValue);

    public int GetInt(string key, RequestSegmentationOptions requestOptions, int defaultValue)
        => ForceUseLaunchDarkly(requestOptions) || !gitOpsFeatureProvider.HasFeatureFlag(key)
            ? ldFeatureProvider.GetInt(key, requestOptions, defaultValue)
            : gitOpsFeatureProvider.GetInt(key, requestOptions, defaultValue);

    public string GetJson(string key, RequestSegmentationOptions requestOptions, string defaultValue)
        => ForceUseLaunchDarkly(requestOptions) || !gitOpsFeatureProvider.HasFeatureFlag(key)
            ? ldFeatureProvider.GetJson(key, requestOptions, defaultValue)
            : gitOpsFeatureProvider.GetJson(key, requestOptions, defaultValue);

    /// <summary>
    /// The switch is evaluated per request, so it can differ between segments. If the flag is
    /// unknown, the default of false keeps the merged mode.
    /// </summary>
    private bool ForceUseLaunchDarkly(RequestSegmentationOptions requestOptions)
        => ldFeatureProvider.GetBool(UseLaunchDarklyFeatureName, requestOptions, false);
}
