/*
 * Base class for the onboarding wizard page view models. It holds the bindable header texts,
 * button captions and visibility flags. It also defines the virtual navigation hooks the wizard
 * calls, whose defaults block navigation. Pages raise PageNavigationChanged so the wizard
 * re-checks its commands, and raise the Navigate*Requested events to ask the wizard to move.
 * Parent points to the hosting wizard: while it is set, errors go to the wizard's message area and
 * to telemetry, and otherwise they appear in a message box. The constructor seeds the shared
 * cached license service from the live license service when the cache is empty.
 */
using System;
using System.Threading.Tasks;
using UiPath.Licensing.Boon;
using UiPath.Licensing.Library.Core.Models;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.License;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Shell.Licensing;
using UiPath.Studio.Shell.Onboarding.Views;
using UiPath.Licensing;

namespace UiPath.Studio.Shell.Onboarding.ViewModels
{
	public abstract class LicensePageViewModel : NotifyPropertyChangedImpl
	{
		private string _largeText;
		private string _smallText;
		private string _backText;
		private string _nextText;
		private string _leftText;
		private bool _isNextVisible;
		private bool _isBackVisible;
		private bool _isLeftVisible;
		private bool _isBusy;
		protected bool _isOrchestratorRobotWarning;
		protected readonly IMessageBoxService _messageBoxService;
		protected IShellLicenseService _shellLicenseService;
		protected readonly ITelemetryProvider _telemetryProvider;
		protected readonly ICachedLicenseService _cachedLicenseService;
		public event EventHandler PageNavigationChanged;
		public event EventHandler PageNavigateNextRequested;
		public event EventHandler PageNavigateBackRequested;
		public event EventHandler PageNavigateLeftRequested;
		/// <summary>
		/// Set by LicenseViewModel.CurrentPageVM when this page becomes current, and by HookPage on
		/// the next page; cleared when a different page replaces this one.
		/// </summary>
		internal LicenseViewModel Parent { get; set; }
		public string LargeText
		{
			get
			{
				return _largeText;
			}
			set
			{
				this.SetIfChanged(value, ref _largeText, "LargeText");
			}
		}
		public string SmallText
		{
			get
			{
				return _smallText;
			}
			set
			{
				this.SetIfChanged(value, ref _smallText, "SmallText");
			}
		}
		public string BackText
		{
			get
			{
				return _backText;
			}
			set
			{
				this.SetIfChanged(value, ref _backText, "BackText");
			}
		}
		public string NextText
		{
			get
			{
				return _nextText;
			}
			set
			{
				this.SetIfChanged(value, ref _nextText, "NextText");
			}
		}
		public string LeftText
		{
			get
			{
				return _leftText;
			}
			set
			{
				this.SetIfChanged(value, ref _leftText, "LeftText");
			}
		}
		public bool IsNextVisible
		{
			get
			{
				return _isNextVisible;
			}
			set
			{
				this.SetIfChanged(value, ref _isNextVisible, "IsNextVisible");
			}
		}
		public bool IsBackVisible
		{
			get
			{
				return _isBackVisible;
			}
			set
			{
				this.SetIfChanged(value, ref _isBackVisible, "IsBackVisible");
			}
		}
		public bool IsLeftVisible
		{
			get
			{
				return _isLeftVisible;
			}
			set
			{
				this.SetIfChanged(value, ref _isLeftVisible, "IsLeftVisible");
			}
		}
		public bool IsBusy
		{
			get
			{
				return _isBusy;
			}
			set
			{
				this.SetIfChanged(value, ref _isBusy, "IsBusy");
			}
		}
		protected LicensePageViewModel(IMessageBoxService messageBoxService, IShellLicenseService shellLicenseService, ITelemetryProvider telemetryProvider, ICachedLicenseService cachedLicenseService)
		{
			NextText = LocalizationResources.strings.LicenseButtonNext;
			BackText = LocalizationResources.strings.LicenseButtonBack;
			_messageBoxService = messageBoxService;
			_shellLicenseService = shellLicenseService;
			_telemetryProvider = telemetryProvider;
			_cachedLicenseService = cachedLicenseService;
			// Keeps a license already cached by an earlier page; otherwise seeds the cache from
			// the shell license service.
			_cachedLicenseService.License = _cachedLicenseService?.License ?? _shellLicenseService.License;
		}
		public virtual Task Initialize()
		{
			return Task.CompletedTask;
		}
		/// <summary>
		/// The default refuses to leave the page, so a page that does not override this cannot
		/// advance.
		/// </summary>
		public virtual Task<bool> TryNavigateAway()
		{
			return Task.FromResult(result: false);
		}
		public virtual IPageControl GetNextPage()
		{
			return null;
		}
		public virtual IPageControl GetLeftPage()
		{
			return null;
		}
		public virtual bool CanGetNextPage()
		{
			return false;
		}
		public virtual bool CanGetBackPage()
		{
			return false;
		}
		public virtual bool CanGetLeftPage()
		{
			return false;
		}
		/// <summary>
		/// Call this after any input that affects the Can*Page results changes, so the wizard
		/// re-queries its commands.
		/// </summary>
		protected void OnNavigationChanged()
		{
			this.PageNavigationChanged?.Invoke(this, EventArgs.Empty);
		}
		protected void OnNavigateNextRequestedChanged(EventArgs eventArgs)
		{
			this.PageNavigateNextRequested?.Invoke(this, eventArgs);
		}
		protected void OnNavigateBackRequestedChanged(EventArgs eventArgs)
		{
			this.PageNavigateBackRequested?.Invoke(this, eventArgs);
		}
		protected void OnNavigateLeftRequestedChanged(EventArgs eventArgs)
		{
			this.PageNavigateLeftRequested?.Invoke(this, eventArgs);
		}
		/// <summary>
		/// IsBusy is true while the awaited call runs and is reset in finally even when the task
		/// faults; the exception still propagates to the caller.
		/// </summary>
		protected async Task<T> IsBusyAsync<T>(Task<T> t)
		{
			try
			{
				this.IsBusy = true;
				return await t;
			}
			finally
			{
				this.IsBusy = false;
			}
		}
		protected virtual void OnError()
		{
		}
		protected void ShowError(Exception exception)
		{
			// Uses the unwrapped remote message as the summary and the full exception text as the
			// details.
			ShowError(exception.UnwrapRemoteException().Message, exception.ToString());
		}
		protected void ShowError(string errorMessage, string errorDetails = null)
		{
			if (Parent != null)
			{
				Parent.ExceptionMessage = errorMessage;
				Parent.ExceptionDetails = errorDetails;
				// ShowWarning sets IsWarning before calling here, and the flag chooses the
				// telemetry event name.
				string eventName = (Parent.IsWarning ? "OnboardingWarning" : "OnboardingError");
				_telemetryProvider.FireEvent(eventName, ("Value", errorMessage));
				OnError();
			}
			else
			{
				// Without a hosting wizard, the error shows in a modal message box instead, and
				// both OnError and telemetry are skipped.
				_messageBoxService.Error(errorMessage).WithDetails(errorDetails).Show();
			}
		}
		protected void ShowWarning(string errorMessage, string errorDetails = null)
		{
			if (Parent != null)
			{
				// Marks the wizard's message as a warning; without a Parent the warning shows as
				// an ordinary error box.
				Parent.IsWarning = true;
			}
			ShowError(errorMessage, errorDetails);
		}
		/// <summary>
		/// Returns the first reason that applies, in this order: an explicit error, a missing or
		/// inactive license, then a license without a Studio product. Returns null when none
		/// applies.
		/// </summary>
		protected string GetErrorSummary(StudioLicenseResult result)
		{
			if (result.Error != null)
			{
				return result.Error.Message;
			}
			// A null license makes the expression null, which falls back to true; for example,
			// License == null yields the unknown-reason message.
			if (!result.License?.RegistrationState.IsActiveState() ?? true)
			{
				return GetErrorFromLicenseRegistrationState(result.License);
			}
			if (!result.License.Products.HasStudioProduct())
			{
				return LocalizationResources.ExceptionMessages.LicenseErrorNoStudioProduct;
			}
			return null;
		}
		protected string GetErrorDetails(LicenseUiPathException error)
		{
			if (error == null)
			{
				return null;
			}
			// The details combine error code, message, machine name and user name, and the
			// wizard's CopyCommand copies them.
			return string.Format(LocalizationResources.ExceptionMessages.LicenseActivationError, error.ErrorCode, error.Message, Environment.MachineName, Environment.UserName);
		}
		/// <summary>
		/// Gives the next page's view model the same Parent and binds it to the view. A null view
		/// is returned as is, and the wizard treats that as the end and closes.
		/// </summary>
		protected IPageControl HookPage(IPageControl pageControl, LicensePageViewModel licensePageViewModel)
		{
			licensePageViewModel.Parent = Parent;
			if (pageControl != null)
			{
				pageControl.DataContext = licensePageViewModel;
			}
			return pageControl;
		}
		private string GetErrorFromLicenseRegistrationState(StudioLicense license)
		{
			RegistrationState? registrationState = license?.RegistrationState;
			switch (registrationState)
			{
			case RegistrationState.InvalidLicense:
				// Prefers the license's own error text when it has one.
				return license.ErrorMessage ?? LocalizationResources.ExceptionMessages.LicenseErrorInvalidLicense;
			case RegistrationState.SystemTimeTampering:
				return LocalizationResources.ExceptionMessages.LicenseErrorSystemTimeTampering;
			case RegistrationState.BeforeStartDate:
				return LocalizationResources.ExceptionMessages.LicenseErrorBeforeStartDate;
			case RegistrationState.LicenseExpired:
				return LocalizationResources.ExceptionMessages.LicenseErrorLicenseExpired;
			default:
				return LocalizationResources.ExceptionMessages.LicenseErrorUnknownReason;
			}
		}
	}
}
