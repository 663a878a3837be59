/*
 * Asks the user to accept NuGet package licenses by showing a modal confirmation window on the UI
 * thread. ConfirmAsync runs Confirm through the dispatcher service. Confirm builds a view model
 * from the packages with the injected factory and passes it to the window factory, and the dialog
 * result becomes the answer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.PackageExplorer.Core.Models.Interfaces;
using UiPath.PackageExplorer.Core.Services.Interfaces;
using UiPath.PackageExplorer.UI.ViewModels.Interfaces;
using UiPath.PackageExplorer.UI.Views;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts.Desktop.MVVM;

namespace UiPath.PackageExplorer.UI.Services
{
    public sealed class NuGetLicensesUiConfirmationService : INuGetLicensesConfirmationService
    {
        private readonly IDispatcherService _dispatcherService;
        private readonly IWindowFactory _windowFactory;
        private readonly Func<IEnumerable<IPackageInfo>, INuGetLicenseConfirmationViewModel> _viewModelFactory;

        public NuGetLicensesUiConfirmationService(IDispatcherService dispatcherService, IWindowFactory windowFactory, Func<IEnumerable<IPackageInfo>, INuGetLicenseConfirmationViewModel> viewModelFactory)
        {
            this._dispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
            this._windowFactory = windowFactory;
            this._viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        }

        public async Task<bool?> ConfirmAsync(IEnumerable<IPackageInfo> packages)
        {
            // GetValueOrDefault turns a null dialog result into false, so the returned value is
            // true or false even though the signature allows null.
            var confirmed = await this._dispatcherService?.InvokeAsync(() => this.Confirm(packages).GetValueOrDefault());

            return confirmed;
        }

        private bool? Confirm(IEnumerable<IPackageInfo> packages)
        {
            // A new view model is made on every call, so each dialog lists only the packages
            // passed in for that call.
            var viewModel = this._viewModelFactory(packages);
            
            return this._windowFactory.ShowDialog<NuGetLicenseConfirmationWindow>(viewModel);
        }
    }
}
