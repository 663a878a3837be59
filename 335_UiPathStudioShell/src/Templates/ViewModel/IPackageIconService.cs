/*
 * Contract for loading a package icon bitmap from a URI, with a default image.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace UiPath.Studio.Shell.Templates.ViewModel;
public interface IPackageIconService
{
    Task<BitmapImage> TryGetImage(Uri iconUri);
    BitmapImage GetDefaultImage();
}
