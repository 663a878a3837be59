/*
 * Builds BundleOptions from a source string and parameters, under a BundleOptionsFactoryV1 feature
 * requirement.
 */
using UiPath.Platform;

namespace System.Activities.ViewModels.Interfaces;

public interface IBundleOptionsFactory
{
    [FeatureRequirement("BundleOptionsFactoryV1")]
    BundleOptions FromString(string source, BundleOptionsFactoryParameters parameters);
}
