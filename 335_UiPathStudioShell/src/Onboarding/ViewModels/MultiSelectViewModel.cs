/*
 * Base for wizard pages that show a list of selectable buttons in place of a Next button. Next is
 * hidden from construction. Choosing a button enables forward navigation and also requests moving
 * forward at once, so a click acts as the confirmation.
 */
using System;
using System.Collections.ObjectModel;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Shell.Licensing;

namespace UiPath.Studio.Shell.Onboarding.ViewModels
{
    public class MultiSelectViewModel : LicensePageViewModel
    {
        internal SelectButtonViewModel _selectedButton;
        public ObservableCollection<SelectButtonViewModel> Buttons { get; } = new ObservableCollection<SelectButtonViewModel>();

        public MultiSelectViewModel(IMessageBoxService messageBoxService, 
            IShellLicenseService shellLicenseService, 
            ITelemetryProvider telemetryProvider, ICachedLicenseService cachedLicenseService) : base(messageBoxService, shellLicenseService, telemetryProvider, cachedLicenseService)
        {
            IsNextVisible = false;
        }


        public SelectButtonViewModel SelectedButton
        {
            get { return _selectedButton; }
            set
            {
                SetIfChanged(value, ref _selectedButton);
                OnNavigationChanged();
                // The next-page request is raised only when a button is set, so assigning null
                // just disables Next.
                if (CanGetNextPage())
                {
                    OnNavigateNextRequestedChanged(EventArgs.Empty);
                }
            }
        }

        public override bool CanGetNextPage() => SelectedButton != null;

        /// <summary>
        /// Clears the choice through the field rather than the property, so neither the
        /// navigation-change event nor the next-page request fires; only a property change
        /// notification for SelectedButton is raised.
        /// </summary>
        public virtual void ResetSelection()
        {
            _selectedButton = null;
            OnPropertyChanged(nameof(SelectedButton));
        }
    }
}
