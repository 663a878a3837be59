/*
 * Detection outcomes for an existing installation, from absent through version relations to the
 * bundle, ending with incompatible.
 */
using System.ComponentModel.DataAnnotations;
using UiPath.Bootstrapper.UI.Localization;

namespace UiPath.Bootstrapper.UI
{
    public enum InstalledPackageState
    {
        Absent,
        BundleVersionInstalled,
        LocalizedBundleVersionInstalled,
        HigherVersionInstalled,
        LowerVersionInstalled,
        Lower18_2VersionInstalled,
        Incompatible
    }
}
