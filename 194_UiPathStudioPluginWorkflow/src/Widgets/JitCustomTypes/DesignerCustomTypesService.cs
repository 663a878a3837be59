/*
 * Wraps a shared custom types service for one designer properties view model. Each public method
 * forwards to a private helper. The helper packs the view model, the caller's type name and bundle
 * options into an argument object, runs Validate on it and hands it to the shared service. For
 * generation and usage, the object also carries the referenced assemblies. That assembly list is
 * rebuilt from the container on every call, so it reflects whatever the container holds at that
 * moment.
 */
using System;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;
using UiPath.Studio.Shared.Assemblies;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes
{
    internal class DesignerCustomTypesService : IDesignerCustomTypesService
    {
        private readonly IDesignerPropertiesViewModel _viewModel;
        private readonly IAssemblyContainer _assemblyContainer;
        private readonly ICustomTypesService _customTypesService;

        public DesignerCustomTypesService(IDesignerPropertiesViewModel viewModel, IAssemblyContainer assemblyContainer, ICustomTypesService customTypesService)
        {
            // Only the view model is checked here; a null container or service is stored as given
            // and fails with a NullReferenceException on the first call that uses it.
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            _assemblyContainer = assemblyContainer;
            _customTypesService = customTypesService;
        }

        public ValueTask GenerateCustomTypeAsync(string customTypeName, BundleOptions options, Func<Type, ValueTask> asyncCallback)
        {
            return GenerateCustomTypeInternal(customTypeName, options, asyncCallback);
        }

        public bool TryGetExistingCustomType(string customTypeName, BundleOptions options, out Type customType)
        {
            return TryGetExistingCustomTypeInternal(customTypeName, options, out customType);
        }

        public ValueTask UseCustomTypeAsync(DesignProperty property, string customTypeName, BundleOptions options)
        {
            return UseCustomTypeInternal(property, customTypeName, options);
        }

        public ValueTask UseCustomTypeAsync(string customTypeName, BundleOptions options)
        {
            return UseCustomTypeInternal(customTypeName, options);
        }

        private ValueTask GenerateCustomTypeInternal(string customTypeName, BundleOptions options, Func<Type, ValueTask> asyncCallback)
        {
            // The generation arguments include the referenced assemblies, so each call snapshots
            // the container before delegating.
            var args = new CustomTypeGenerateArgs
            {
                ViewModel = _viewModel,
                ReferencedAssemblies = GetReferencedAssemblies(),
                CustomTypeName = customTypeName,
                BundleOptions = options
            }.Validate<CustomTypeGenerateArgs>();
            return _customTypesService.GenerateCustomTypeAsync(args, asyncCallback);
        }

        private bool TryGetExistingCustomTypeInternal(string customTypeName, BundleOptions options, out Type type)
        {
            // Lookup arguments carry no referenced assemblies, unlike the generate and use paths,
            // so looking up an existing type never touches the assembly container.
            var args = new TryGetCustomTypeArgs
            {
                ViewModel = _viewModel,
                CustomTypeName = customTypeName,
                BundleOptions = options
            }.Validate<TryGetCustomTypeArgs>();
            return _customTypesService.TryGetExistingCustomType(args, out type);
        }

        private ValueTask UseCustomTypeInternal(DesignProperty property, string customTypeName, BundleOptions options)
        {
            var args = new UseCustomTypePropertyArgs
            {
                ViewModel = _viewModel,
                ReferencedAssemblies = GetReferencedAssemblies(),
                PropertyName = property.Name,
                CustomTypeName = customTypeName,
                BundleOptions = options
            }.Validate<UseCustomTypePropertyArgs>();
            return _customTypesService.UseCustomTypeAsync(args);
        }

        private ValueTask UseCustomTypeInternal(string customTypeName, BundleOptions options)
        {
            // Activity-level variant: same arguments as the property overload minus a property
            // name.
            var args = new UseCustomTypeActivityArgs
            {
                ViewModel = _viewModel,
                ReferencedAssemblies = GetReferencedAssemblies(),
                CustomTypeName = customTypeName,
                BundleOptions = options
            }.Validate<UseCustomTypeActivityArgs>();
            return _customTypesService.UseCustomTypeAsync(args);
        }

        private IReadOnlyCollection<Assembly> GetReferencedAssemblies()
        {
            // Activities assemblies come first, then the container's loaded assemblies; Distinct
            // keeps the first occurrence, so an assembly present in both lists appears once, at
            // its activities position.
            var referencedAssemblies = _assemblyContainer.GetActivitiesAssemblies()
                .Concat(_assemblyContainer.Assemblies.Select(assemblyInfo => assemblyInfo.Assembly))
                .Distinct()
                .ToList();
            return referencedAssemblies;
        }

        /// <summary>
        /// The factory signature takes only the view model and container; the custom types service
        /// is not among its parameters.
        /// </summary>
        public delegate IDesignerCustomTypesService Factory(IDesignerPropertiesViewModel viewModel, IAssemblyContainer assemblyContainer);
    }
}
