/*
 * Immutable value pair of a custom type name and a JSON source type; both properties carry the
 * same feature requirement.
 */
using UiPath.Platform;

namespace System.Activities.ViewModels.Interfaces
{
    public readonly record struct BundleOptionsFactoryParameters(
        [property: FeatureRequirement("BundleOptionsFactoryV1")]
        string CustomTypeName,
        [property: FeatureRequirement("BundleOptionsFactoryV1")]
        string JsonSourceType);
}
