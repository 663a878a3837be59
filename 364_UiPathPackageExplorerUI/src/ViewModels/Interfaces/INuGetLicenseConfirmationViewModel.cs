/*
 * Exposes the packages for the license dialog to list and a string command for opening a link.
 */
using System.Collections.Generic;
using System.ComponentModel;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.PackageExplorer.Core.Models.Interfaces;

namespace UiPath.PackageExplorer.UI.ViewModels.Interfaces
{
    public interface INuGetLicenseConfirmationViewModel : INotifyPropertyChanged
    {
        Command<string> OpenLinkCommand { get; }

        IEnumerable<IPackageInfo> Packages { get; }
    }
}
