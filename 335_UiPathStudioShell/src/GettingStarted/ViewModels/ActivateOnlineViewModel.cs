/*
 * Drives the license activation page of the getting-started wizard, where the user enters a
 * license code and picks automatic or manual activation. TryNavigateAway does the activation: the
 * automatic path stores the returned license in the shared cached license service, and the manual
 * path fetches an offline activation code. GetNextPage uses the same Automatic flag to pick the
 * next page, either profile selection or none after automatic activation, or the first manual step
 * seeded with the offline code. When the page was fast-forwarded, Back is disabled and the left
 * button leads to the wizard start page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.App.License;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Shell.GettingStarted.Utils;
using UiPath.Studio.Shell.GettingStarted.Views;
using UiPath.Studio.Shell.Licensing;
using UiPath.Studio.Shell.LocalizationResources;

namespace UiPath.Studio.Shell.GettingStarted.ViewModels;

public class ActivateOnlineViewModel : GettingStartedWizardPageViewModel
{
    private bool _automatic;
    private bool _manual;
    private string _licenseCode;
    /// <summary>
    /// Null until ActivateManual succeeds. GetNextPage passes it to the manual step factory, so
    /// TryNavigateAway must have run before the manual next page is built.
    /// </summary>
    private string _offlineActivationCode;

    private readonly Func<string, ManualActivationStep1ViewModel> _manualStep1VMFactory;
    private readonly Func<ManualActivationStep1View> _manualStep1PageFactory;
    private readonly Func<MultiSelectionPage> _multiSelectionViewFactory;
    private readonly Func<WizardStartPageViewModel> _wizardStartPageVMFactory;
    private readonly Func<ProfileSelectionViewModel> _profileSelectionVMFactory;
    private readonly IGettingStartedHelper _gettingStartedHelper;
    /// <summary>
    /// True when earlier wizard pages were skipped. It hides Back and, together with the parent's
    /// ShowMoreOptions, shows the left button.
    /// </summary>
    private readonly bool _wasFastForwarded;
        
        
    public ActivateOnlineViewModel(Func<string, ManualActivationStep1ViewModel> manualStep1VMFactory,
        Func<ManualActivationStep1View> manualStep1PageFactory, 
        Func<MultiSelectionPage> multiSelectionViewFactory, 
        Func<WizardStartPageViewModel> wizardStartPageVMFactory,
        Func<ProfileSelectionViewModel> profileSelectionVMFactory,
        IShellLicenseService shellLicenseService,
        IMessageBoxService messageBoxService,
        IGettingStartedHelper gettingStartedHelper,
        ICachedLicenseService cachedLicenseService,
        bool wasFastForwarded = false) 
        : base(messageBoxService, shellLicenseService, cachedLicenseService)
    {
        _manualStep1VMFactory = manualStep1VMFactory;
        _manualStep1PageFactory = manualStep1PageFactory;
        _multiSelectionViewFactory = multiSelectionViewFactory;
        _wizardStartPageVMFactory = wizardStartPageVMFactory;
        _profileSelectionVMFactory = profileSelectionVMFactory;
        _gettingStartedHelper = gettingStartedHelper;
        _wasFastForwarded = wasFastForwarded;
    }

    public string LargeTextAutomatic => strings.LicenseRegisterPageAutomatic;
    public string SmallTextAutomatic => strings.LicenseRegisterPageAutomaticDescription;

    public string LargeTextManual => strings.LicenseRegisterPageManual;
    public string SmallTextManual => strings.LicenseRegisterPageManualDescription;

    public override string PageAnalyticsFriendlyName => "ActivateOnlineLicensePage";

    public override Task Initialize()
    {
        LargeText = strings.LicenseActivateLicense2;
        SmallText = strings.LicenseLicenseKey;

        Automatic = true;
        Manual = false;
        IsNextVisible = true;
        IsBackVisible = !_wasFastForwarded;
        // Both conditions are required for visibility here, while CanGetLeftPage below checks only
        // ShowMoreOptions.
        IsLeftVisible = Parent.ShowMoreOptions && _wasFastForwarded;
        LeftText = strings.MoreOptions_Label;

        return Task.CompletedTask;
    }

    public bool Automatic 
    { 
        get => _automatic;
        set => SetIfChanged(value, ref _automatic);
    }
    public bool Manual
    {
        get => _manual;
        // Unlike Automatic, this setter also raises a navigation change so the wizard re-evaluates
        // its buttons.
        set { SetIfChanged(value, ref _manual); OnNavigationChanged(); }
    }
        
    public string LicenseCode 
    {
        get => _licenseCode;
        // Trim is called on the incoming value, so assigning null throws.
        set
        {
            // It might have been copy-pasted directly from email, prone to having unnecessary spaces
            SetIfChanged(value.Trim(), ref _licenseCode);
            OnNavigationChanged();
        }
    }

    public override bool CanGetNextPage()
    {
        // The stored code is already trimmed, so a code of "  " becomes "" and Next stays
        // disabled.
        return !string.IsNullOrEmpty(_licenseCode);
    }
        
    public override bool CanGetBackPage()
    {
        return !_wasFastForwarded;
    }
        
    public override bool CanGetLeftPage()
    {
        return Parent.ShowMoreOptions;
    }
        
    public override IPageControl GetLeftPage()
    {
        return HookPage(_multiSelectionViewFactory(), _wizardStartPageVMFactory());
    }

    public override async Task<bool> TryNavigateAway()
    {
        // Returning false keeps the user on this page after the error has been shown.
        return Automatic ? await ActivateAutomatic() : await ActivateManual();
    }

    private async Task<bool> ActivateManual()
    {
        var licenseResult = await this.IsBusyAsync(_shellLicenseService.GetOfflineActivationCode(_licenseCode));

        if (!licenseResult.Success)
        {
            // The offline path returns no license, so a failed StudioLicenseResult with a null
            // license is built only to reuse the error summary formatting.
            ShowError(GetErrorSummary(new StudioLicenseResult(null, false, licenseResult.Error)),
                GetErrorDetails(licenseResult.Error));
            return false;
        }

        _offlineActivationCode = licenseResult.Value;
        return true;
    }
        
    private async Task<bool> ActivateAutomatic()
    {
        var licenseResult = await this.IsBusyAsync(_shellLicenseService.Activate(_licenseCode));
            
        // A successful call is not enough: the returned license must also hold an active Studio
        // license, or the error is shown.
        if (!licenseResult.Success || !licenseResult.License.HasActiveStudioLicense())
        {
            ShowError(GetErrorSummary(licenseResult),
                GetErrorDetails(licenseResult.Error));
            return false;
        }
            
        FireTelemetryEvent("ActivateOnlineLicenseSuccessful");

        // ProfileSelectionViewModel reads this cached license to decide which profile buttons to
        // offer, so it must be set before that page is created.
        _cachedLicenseService.License = licenseResult.License;
            
        return true;
    }

    public override IPageControl GetNextPage()
    {
        // Returns null when the helper says profile selection should not be shown.
        if (Automatic)
            return _gettingStartedHelper.ShouldShowProfileSelection() 
                ? HookPage(_multiSelectionViewFactory(), _profileSelectionVMFactory()) 
                : null;
        
        return HookPage(_manualStep1PageFactory(), 
            _manualStep1VMFactory(_offlineActivationCode));
    }
}
