/*
 * JSON source type names, each equal to its constant name via nameof and marked with the
 * BundleOptionsFactoryV1 feature requirement.
 */
using UiPath.Platform;

namespace System.Activities.ViewModels.Interfaces;

public static class JsonSourceTypes
{
    [FeatureRequirement("BundleOptionsFactoryV1")]
    public const string ComplexJsonSchema = nameof(ComplexJsonSchema);
    [FeatureRequirement("BundleOptionsFactoryV1")]
    public const string JsonSchema = nameof(JsonSchema);
    [FeatureRequirement("BundleOptionsFactoryV1")]
    public const string Json = nameof(Json);
}
