/*
 * Fills an options object from the feature-flag snapshot that the provider returns for the given
 * request segmentation. It loads the flag key/value pairs into an in-memory configuration and
 * binds that configuration onto the options.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;

namespace UiPath.Platform.FeatureFlags;

public class UiPathConfigureFeatureFlags<TOptions> : IConfigureOptions<TOptions> where TOptions : class
{
    private readonly RequestSegmentationOptions _requestSegmentationOptions;
    private readonly IFeatureProvider _featureProvider;

    public UiPathConfigureFeatureFlags(RequestSegmentationOptions requestSegmentationOptions, IFeatureProvider featureProvider)
    {
        _requestSegmentationOptions = requestSegmentationOptions;
        _featureProvider = featureProvider;
    }

    public void Configure(TOptions options)
    {
        // A new snapshot is fetched on every Configure call, so each options build sees the flags
        // as they are at that moment.
        var featuresFlags = _featureProvider.GetFeatureFlagsSnapshot(_requestSegmentationOptions);
        var inMemoryConfiguration = new ConfigurationBuilder().AddInMemoryCollection(featuresFlags).Build();
        inMemoryConfiguration.Bind(options);
    }
}
