/*
 * An obsolete factory whose members all have default bodies that throw NotImplementedException.
 * The exception message names the feature string from the member's FeatureRequirement attribute.
 * An implementation must override each member whose feature it provides. Callers are told by the
 * message to check HasFeature with that string before calling.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using UiPath.Platform;

namespace System.Activities.ViewModels.Interfaces;

[Obsolete("Please use IBundleOptionsFactory instead")]
public interface IEntitiesBundleFactory
{
    /// <summary>
    /// NoInlining keeps this member in its own stack frame, so GetCurrentMethod reports this method
    /// rather than its caller in the exception message.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [FeatureRequirement("EntitiesBundleFactoryV3")]
    DesignViewModels.EntitiesBundle FromJToken(JToken source) => throw InterfaceExtensions
        .FeatureNotImplementedException(System.Reflection.MethodBase.GetCurrentMethod(), "EntitiesBundleFactoryV3");

    [MethodImpl(MethodImplOptions.NoInlining)]
    [FeatureRequirement("EntitiesBundleFactoryV3")]
    DesignViewModels.EntitiesBundle FromJToken(JToken source, string bundleName) => throw InterfaceExtensions
        .FeatureNotImplementedException(System.Reflection.MethodBase.GetCurrentMethod(), "EntitiesBundleFactoryV3");

    [MethodImpl(MethodImplOptions.NoInlining)]
    [FeatureRequirement("EntitiesBundleFactoryV1")]
    DesignViewModels.EntitiesBundle FromJsonSchema(string jsonSchema) => throw InterfaceExtensions
        .FeatureNotImplementedException(System.Reflection.MethodBase.GetCurrentMethod(), "EntitiesBundleFactoryV1");

    [MethodImpl(MethodImplOptions.NoInlining)]
    [FeatureRequirement("EntitiesBundleFactoryV2")]
    DesignViewModels.EntitiesBundle FromJsonSchema(string jsonSchema, string bundleName) => throw InterfaceExtensions
        .FeatureNotImplementedException(System.Reflection.MethodBase.GetCurrentMethod(), "EntitiesBundleFactoryV2");

    /// <summary>
    /// Each overload needs its own feature: the recursive variant needs V4, while the two-argument
    /// FromJsonSchema needs V2.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    [FeatureRequirement("EntitiesBundleFactoryV4")]
    DesignViewModels.EntitiesBundle FromJsonSchemaRecursive(string jsonSchema, string bundleName) => throw InterfaceExtensions
        .FeatureNotImplementedException(System.Reflection.MethodBase.GetCurrentMethod(), "EntitiesBundleFactoryV4");
}
