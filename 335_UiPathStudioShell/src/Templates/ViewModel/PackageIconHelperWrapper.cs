/*
 * Adapts the static PackageIconHelper to the IPackageIconService interface.
 */
using System;
using System.Windows.Media.Imaging;
using UiPath.PackageExplorer.UI.Helpers;

namespace UiPath.Studio.Shell.Templates.ViewModel;

public sealed class PackageIconHelperWrapper : IPackageIconService
{
    public System.Threading.Tasks.Task<BitmapImage> TryGetImage(Uri iconUri) =>
        PackageIconHelper.TryGetImage(iconUri);

    /// <summary>
    /// Blocks the calling thread on Result until the default icon has loaded.
    /// </summary>
    public BitmapImage GetDefaultImage() =>
        PackageIconHelper.GetImage(PackageIconHelper.DefaultImageUri).Result;
}
