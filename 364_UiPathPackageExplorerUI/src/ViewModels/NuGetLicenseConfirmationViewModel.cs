/*
 * Gives the license confirmation dialog the packages to list, sorted by Id, and a command that
 * opens a link through the app launcher service. The command factory builds the command once, in
 * the constructor, and the command sends its string argument to OpenLink.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.PackageExplorer.Core.Models.Interfaces;
using UiPath.PackageExplorer.UI.ViewModels.Interfaces;
using UiPath.Studio.App.Desktop.Annotations;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Shared.Interfaces;

namespace UiPath.PackageExplorer.UI.ViewModels
{
    [UsedImplicitly]
    public sealed class NuGetLicenseConfirmationViewModel : NotifyPropertyChangedImpl, INuGetLicenseConfirmationViewModel
    {
        private readonly IAppLauncherService _appLauncherService;
        private readonly ICommandFactory _commandFactory;

        public IEnumerable<IPackageInfo> Packages { get; }

        public Command<string> OpenLinkCommand { get; }

        public NuGetLicenseConfirmationViewModel(
            IAppLauncherService appLauncherService, 
            ICommandFactory commandFactory, 
            IEnumerable<IPackageInfo> packages)
        {
            // OrderBy is deferred, so the sort runs again each time Packages is enumerated; a null
            // packages argument throws here.
            this.Packages = packages.OrderBy(o => o.Id);
            this._appLauncherService = appLauncherService;
            this._commandFactory = commandFactory;
            // The command is created after both services are assigned, so OpenLink always has its
            // launcher.
            this.OpenLinkCommand = this._commandFactory.CreateCommand<string>(this.OpenLink);
        }

        private void OpenLink(string link)
        {
            this._appLauncherService.LaunchProcess(link);
        }
    }
}
