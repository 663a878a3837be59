/*
 * Argument objects for custom-type operations, built up by inheritance. The base holds the view
 * model, type name and bundle options; the generate variant adds referenced assemblies, and the
 * property variant adds a property name. Validate checks the required fields along the chain and
 * returns the same instance cast to the requested type. EntitiesKey is derived lazily from the
 * view model and bundle options.
 */
using System;
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.IO.Abstractions;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using System.Threading.Tasks;
using UiPath.StudioCommon.CustomEntities;
using UiPath.Studio.Plugin.Workflow.GlobalVariables;
using UiPath.Studio.Plugin.Workflow.Shared.GlobalVariables;
using UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Helpers;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes
{
    internal class CustomTypeArgsBase
    {
        private EntityAssemblyKey _entityAssemblyKey;

        public IDesignerPropertiesViewModel ViewModel { get; set; }

        public string CustomTypeName { get; init; }

        public BundleOptions BundleOptions { get; init; }

        /// <summary>
        /// Each call of the returned delegate starts a new bundle fetch with the current
        /// BundleOptions, and nothing is cached between calls.
        /// </summary>
        public Func<Task<EntitiesBundle>> CreateEntitiesBundleTask => async () => await EntityHelpers.GetEntitiesBundle(BundleOptions);

        public EntityAssemblyKey EntitiesKey
        {
            get
            {
                // The key is computed only once both inputs are set. A null result is not
                // remembered, so the next get tries again. The setter replaces whatever was
                // computed.
                if (_entityAssemblyKey == null && ViewModel != null && BundleOptions != null)
                {
                    _entityAssemblyKey = EntityHelpers.GetEntityAssemblyKey(ViewModel, BundleOptions);
                }

                return _entityAssemblyKey;
            }
            set => _entityAssemblyKey = value;
        }

        /// <summary>
        /// Throws ArgumentException with the missing member's name as the message. Because it
        /// returns this as T, asking for a type the instance is not yields null rather than an
        /// exception.
        /// </summary>
        public virtual T Validate<T>() where T : CustomTypeArgsBase
        {
            if (CustomTypeName == null)
            {
                throw new ArgumentException(nameof(CustomTypeName));
            }

            if (BundleOptions == null)
            {
                throw new ArgumentException(nameof(BundleOptions));
            }

            return this as T;
        }
    }

    internal class TryGetCustomTypeArgs : CustomTypeArgsBase
    {
    }

    internal class CustomTypeGenerateArgs : TryGetCustomTypeArgs
    {
        public IReadOnlyCollection<Assembly> ReferencedAssemblies { get; set; }
    }

    internal class UseCustomTypePropertyArgs : CustomTypeGenerateArgs
    {
        public string PropertyName { get; init; }

        /// <summary>
        /// PropertyName is checked first, so a null, empty or whitespace name is reported before
        /// any missing base field.
        /// </summary>
        public override T Validate<T>()
        {
            if (string.IsNullOrWhiteSpace(PropertyName))
            {
                throw new ArgumentException(nameof(PropertyName));
            }

            return base.Validate<T>();
        }
    }

    internal class UseCustomTypeActivityArgs : CustomTypeGenerateArgs
    {
    }
}
