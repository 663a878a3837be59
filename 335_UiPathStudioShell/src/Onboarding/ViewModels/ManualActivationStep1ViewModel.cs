/*
 * First step of manual license activation. It shows the activation request returned by the offline
 * activation call and copies it to the clipboard as soon as the view model is built. Advancing
 * needs a non-empty request and does no work of its own. The next page is the step-two view, which
 * the constructor binds to its view model and which gets this page's Parent through HookPage.
 */
using System.Threading.Tasks;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.Desktop.Wrappers;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Shell.Licensing;
using UiPath.Studio.Shell.Onboarding.Views;

namespace UiPath.Studio.Shell.Onboarding.ViewModels
{
	public class ManualActivationStep1ViewModel : LicensePageViewModel
	{
		private readonly ManualActivationStep2ViewModel _manualActivationStep2ViewModel;
		private readonly ManualActivationStep2View _manualActivationStep2View;
		private string _activationRequest;
		public string ActivationRequest
		{
			get
			{
				return _activationRequest;
			}
			set
			{
				this.SetIfChanged(value, ref _activationRequest, "ActivationRequest");
			}
		}
		public ManualActivationStep1ViewModel(ManualActivationStep2ViewModel manualActivationStep2ViewModel, ManualActivationStep2View manualActivationStep2View, IMessageBoxService messageBoxService, IShellLicenseService shellLicenseService, ITelemetryProvider telemetryProvider, ICachedLicenseService cachedLicenseService, string activationRequest)
			: base(messageBoxService, shellLicenseService, telemetryProvider, cachedLicenseService)
		{
			_manualActivationStep2ViewModel = manualActivationStep2ViewModel;
			_manualActivationStep2View = manualActivationStep2View;
			ActivationRequest = activationRequest;
			// The copy happens at construction rather than in Initialize, so returning to this
			// page with Back does not copy the request again.
			RetriableClipboard.SetText(activationRequest);
			_manualActivationStep2View.DataContext = _manualActivationStep2ViewModel;
		}
		public override Task Initialize()
		{
			base.LargeText = LocalizationResources.strings.LicenseManualActivationStep1Page;
			base.SmallText = LocalizationResources.strings.LicenseManualActivationStep1PageInstructions;
			base.IsNextVisible = true;
			base.IsBackVisible = true;
			return Task.CompletedTask;
		}
		public override bool CanGetBackPage()
		{
			return true;
		}
		public override bool CanGetNextPage()
		{
			return !string.IsNullOrEmpty(ActivationRequest);
		}
		public override Task<bool> TryNavigateAway()
		{
			// Nothing to validate, since this step only displays the request.
			return Task.FromResult(result: true);
		}
		public override IPageControl GetNextPage()
		{
			return HookPage(_manualActivationStep2View, _manualActivationStep2ViewModel);
		}
	}
}
