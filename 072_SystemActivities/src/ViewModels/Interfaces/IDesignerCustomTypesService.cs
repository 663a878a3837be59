using System.Activities.DesignViewModels;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UiPath.Platform;

namespace System.Activities.ViewModels.Interfaces
{
    public interface IDesignerCustomTypesService
    {
        ValueTask UseCustomTypeAsync(DesignProperty property, string customTypeName, BundleOptions options);
        ValueTask UseCustomTypeAsync(string customTypeName, BundleOptions options);
        ValueTask GenerateCustomTypeAsync(string customTypeName, BundleOptions options, Func<Type, ValueTask> asyncCallback);
        /// <summary>
        /// Looks up an already generated type without building one; callers should use the result
        /// only when this returns true.
        /// </summary>
        bool TryGetExistingCustomType(string customTypeName, BundleOptions options, out Type customType);

        /// <summary>
        /// Requests the type builder to replace the custom type with the specified name and options. Existing properties will be mapped to CLR properties and new options will be added.
        /// </summary>
        /// <param name="customTypeName">The name of the custom type.</param>
        /// <param name="options">The options for replacing the reference.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [FeatureRequirement("ReplaceCustomTypeV1")]
        ValueTask ReplaceCustomTypeAsync(string customTypeName, BundleOptions options) =>
            throw InterfaceExtensions.FeatureNotImplementedException(MethodBase.GetCurrentMethod(), "ReplaceCustomTypeV1");

        /// <summary>
        /// Throws unless the host has the V8 feature; NoInlining keeps the method reported by
        /// GetCurrentMethod accurate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [FeatureRequirement("JitCustomTypeServiceV8")]
        bool TryGetExistingBundle(BundleOptions options, out EntitiesBundle bundle) => throw InterfaceExtensions.FeatureNotImplementedException(MethodBase.GetCurrentMethod(), "JitCustomTypeServiceV8");
    }
}
