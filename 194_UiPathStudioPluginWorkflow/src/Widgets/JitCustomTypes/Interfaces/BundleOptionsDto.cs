using System.Activities.DesignViewModels;
using System.Activities.ViewModels.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Widgets.JitCustomTypes.Interfaces;

/// <summary>
/// The stored form of the options of an entities bundle (its name, hash and the bundle itself),
/// kept in the custom-types schema so the bundle's assembly can be built again.
/// </summary>
public sealed class BundleOptionsDto
{
    public string BundleName { get; set; }

    public string Hash { get; set; }

    public EntitiesBundle EntitiesBundle { get; set; }

    /// <summary>The options again, with a factory that gives back the stored bundle.</summary>
    public BundleOptions ConvertToBundleOptions()
    {
        var bundle = EntitiesBundle;
        return new BundleOptions
        {
            BundleName = BundleName,
            Hash = Hash,
            CreateBundle = () => Task.FromResult(bundle)
        };
    }
}
