/*
 * Derives the identity of an entities bundle. The key name joins the view model's assembly name,
 * "SWEntities" and the trimmed bundle name with dots, so assembly Proj and bundle " Orders " give
 * "Proj.SWEntities.Orders". AssemblyName is built from the untrimmed BundleName, and the hash is
 * options.Hash passed through StringToBase64, or null when empty. Creating the bundle is left to
 * the options.
 */
using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;
using UiPath.Studio.Workflow.Shared.JitCustomTypes.Utils;
using UiPath.StudioCommon.CustomEntities;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Helpers;

static class EntityHelpers
{
    /// <summary>
    /// Builds an EntityAssemblyKey for a given entities bundle.
    /// </summary>
    internal static EntityAssemblyKey GetEntityAssemblyKey(IDesignerPropertiesViewModel viewModel, BundleOptions options)
    {
        var project = viewModel.GetType().Assembly.GetName();
        var bundleItems = new List<string>() { project.Name!, "SWEntities", options.BundleName.Trim() };
        var bundle = string.Join(".", bundleItems);
        var hash = string.IsNullOrEmpty(options.Hash) ? null : JitAssemblyUtils.StringToBase64(options.Hash);

        return new EntityAssemblyKey { Name = bundle, Hash = hash, AssemblyName = EntityAssemblyKey.CreateAssemblyName(options.BundleName) };
    }

    internal static Task<EntitiesBundle> GetEntitiesBundle(BundleOptions options)
    {
        return options.CreateBundle();
    }
}
