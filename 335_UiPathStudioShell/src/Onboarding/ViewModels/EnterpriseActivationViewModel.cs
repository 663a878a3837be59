/*
 * Drives the enterprise license-key page of the onboarding wizard, where the user enters a key and
 * picks automatic or manual activation. Moving forward runs the chosen activation before the
 * wizard asks for the next page. Automatic activation calls the license service online, requires
 * an active license for the product, and stores the result in the shared cached license service.
 * The next page is profile selection only when more than one profile key is allowed; otherwise the
 * wizard closes. Manual activation fetches an offline activation code, builds the step-one view
 * model from it, and binds that view model to the injected step-one view. TryNavigateAway must
 * succeed before GetNextPage runs, since GetNextPage reads the state it leaves behind.
 */
using System;
using System.Threading.Tasks;
using UiPath.Licensing;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Studio.App.License;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Shell.Licensing;
using UiPath.Studio.Shell.Onboarding.Views;
using UiPath.Studio.Shell.Profile;

namespace UiPath.Studio.Shell.Onboarding.ViewModels
{
	public class EnterpriseActivationViewModel : LicensePageViewModel
	{
		private bool _automatic;
		private bool _manual;
		private string _licenseCode;
		private readonly Func<string, ManualActivationStep1ViewModel> _manualStep1VMFunc;
		/// <summary>
		/// Created in ActivateManual from the offline activation code, so it stays null until a
		/// manual activation succeeds; GetNextPage hooks it on the manual path.
		/// </summary>
		private ManualActivationStep1ViewModel _manualStep1VM;
		private readonly ManualActivationStep1View _manualStep1Page;
		private readonly Func<ProfileSelectionViewModel> _profileSelectionViewModel;
		private readonly Func<MultiSelectionPage> _profileSelectionView;
		private readonly IStudioProfileKeyResolver _studioProfileKeyResolver;
		public string LargeTextAutomatic => LocalizationResources.strings.LicenseRegisterPageAutomatic;
		public string SmallTextAutomatic => LocalizationResources.strings.LicenseRegisterPageAutomaticDescription;
		public string LargeTextManual => LocalizationResources.strings.LicenseRegisterPageManual;
		public string SmallTextManual => LocalizationResources.strings.LicenseRegisterPageManualDescription;
		public bool Automatic
		{
			get
			{
				return _automatic;
			}
			set
			{
				this.SetIfChanged(value, ref _automatic, "Automatic");
			}
		}
		public bool Manual
		{
			get
			{
				return _manual;
			}
			set
			{
				this.SetIfChanged(value, ref _manual, "Manual");
				// Raises PageNavigationChanged so the wizard re-queries its Next, Back and Left
				// commands.
				OnNavigationChanged();
			}
		}
		public string LicenseCode
		{
			get
			{
				return _licenseCode;
			}
			set
			{
				// Stores the key trimmed, so a key of only spaces becomes empty and CanGetNextPage
				// stays false; for example, "  ABC-123 " is stored as "ABC-123".
				this.SetIfChanged(value.Trim(), ref _licenseCode, "LicenseCode");
				OnNavigationChanged();
			}
		}
		public EnterpriseActivationViewModel(Func<string, ManualActivationStep1ViewModel> manualStep1VMFunc, ManualActivationStep1View manualStep1Page, Func<ProfileSelectionViewModel> profileSelectionViewModel, Func<MultiSelectionPage> profileSelectionView, IShellLicenseService shellLicenseService, IMessageBoxService messageBoxService, IStudioProfileKeyResolver studioProfileKeyResolver, ITelemetryProvider telemetryProvider, ICachedLicenseService cachedLicenseService)
			: base(messageBoxService, shellLicenseService, telemetryProvider, cachedLicenseService)
		{
			_manualStep1VMFunc = manualStep1VMFunc;
			_manualStep1Page = manualStep1Page;
			_profileSelectionViewModel = profileSelectionViewModel;
			_profileSelectionView = profileSelectionView;
			_studioProfileKeyResolver = studioProfileKeyResolver;
		}
		public override Task Initialize()
		{
			base.LargeText = LocalizationResources.strings.LicenseActivateLicense2;
			base.SmallText = LocalizationResources.strings.LicenseLicenseKey;
			// Automatic activation is the default each time the page is initialized.
			Automatic = true;
			Manual = false;
			base.IsNextVisible = true;
			// Back is offered only when the wizard's own back command can run, for example false
			// when this is the only page on the stack.
			base.IsBackVisible = Parent.BackCommand.CanExecute();
			return Task.CompletedTask;
		}
		public override bool CanGetNextPage()
		{
			// Next is enabled as soon as a non-empty trimmed key is present, whichever activation
			// mode is selected.
			return !string.IsNullOrEmpty(_licenseCode);
		}
		public override bool CanGetBackPage()
		{
			return true;
		}
		/// <summary>
		/// A false result keeps the wizard on this page, because LicenseViewModel.Next returns
		/// before asking for the next page.
		/// </summary>
		public override async Task<bool> TryNavigateAway()
		{
			bool result;
			if (Automatic)
			{
				result = await ActivateAutomatic();
			}
			else
			{
				result = await ActivateManual();
			}
			return result;
		}
		private async Task<bool> ActivateManual()
		{
			using (_telemetryProvider.CreateTelemetryOperationScope("ActivateManual"))
			{
				// IsBusyAsync holds IsBusy true while the call runs, and the wizard's CanExecute
				// checks read it.
				LicenseResult<string> licenseResult = await this.IsBusyAsync(_shellLicenseService.GetOfflineActivationCode(_licenseCode));
				if (!licenseResult.Success)
				{
					// The offline error is wrapped in a failed StudioLicenseResult with no license
					// so GetErrorSummary can be reused; with a non-null error the summary is that
					// error's message.
					ShowError(GetErrorSummary(new StudioLicenseResult(null, success: false, licenseResult.Error)), GetErrorDetails(licenseResult.Error));
					return false;
				}
				// The returned code becomes the activation request that the step-one page shows
				// and copies to the clipboard.
				_manualStep1VM = _manualStep1VMFunc(licenseResult.Value);
				return true;
			}
		}
		private async Task<bool> ActivateAutomatic()
		{
			using (_telemetryProvider.CreateTelemetryOperationScope("ActivateOnlineLicense"))
			{
				StudioLicenseResult licenseResult = await this.IsBusyAsync(_shellLicenseService.Activate(_licenseCode));
				// A successful call still fails here when the license lacks an active Studio
				// license; GetErrorSummary then derives the message from the registration state or
				// the product list.
				if (!licenseResult.Success || !licenseResult.License.HasActiveStudioLicense())
				{
					ShowError(GetErrorSummary(licenseResult), GetErrorDetails(licenseResult.Error));
					return false;
				}
				// GetNextPage and later pages read the license from this shared cache.
				_cachedLicenseService.License = licenseResult.License;
				return true;
			}
		}
		public override IPageControl GetNextPage()
		{
			if (Automatic)
			{
				// For example, two or more allowed profile keys show profile selection, while one
				// or zero return null and the wizard closes.
				if (_studioProfileKeyResolver.GetAllowedProfileKeys(_cachedLicenseService.License).Count > 1)
				{
					return HookPage(_profileSelectionView(), _profileSelectionViewModel());
				}
				return null;
			}
			return HookPage(_manualStep1Page, _manualStep1VM);
		}
	}
}
