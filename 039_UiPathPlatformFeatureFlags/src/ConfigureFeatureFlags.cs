
/*
 * Fills an options object from feature flags: each Configure call asks the feature provider for a
 * key/value snapshot for the stored request segmentation, loads it into an in-memory configuration
 * and binds that onto the options. The segmentation is fixed at construction, so every call
 * evaluates flags for the same request context.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;

namespace UiPath.Platform.FeatureFlags;

/// <summary>
/// Configure an options instance by binding it with some FF.
/// </summary>
/// <typeparam name="TOptions">The type of options being requested.</typeparam>
public class ConfigureFeatureFlags<TOptions> : IConfigureOptions<TOptions> where TOptions : class
{
    private readonly IFeatureProvider _featureProvider;
    private readonly RequestSegmentationOptions _requestSegmentationOptions;

    public ConfigureFeatureFlags(RequestSegmentationOptions requestSegmentationOptions, IFeatureProvider featureProvider)
    {
        _requestSegmentationOptions = requestSegmentationOptions;
        _featureProvider = featureProvider;
    }

    public void Configure(TOptions options)
    {
        System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, string>> featuresDict = _featureProvider.GetFeatureFlagsSnapshot(_requestSegmentationOptions);
        // Binding matches snapshot keys to TOptions property names; keys with no matching property
        // are skipped, while a value that cannot convert to its property type makes Bind throw.
        new ConfigurationBuilder()
            .AddInMemoryCollection(featuresDict)
            .Build()
            .Bind(options);
    }
}
