/*
 * Offers one button for each Studio profile that the cached license allows, and records the chosen
 * profile key when the user launches. Initialize builds all three buttons, then adds StudioPro,
 * Development and Business in that order, each only if IStudioProfileKeyResolver allows it for the
 * license held by the cached license service. On leaving, the selected button is matched by
 * reference to a profile key, which is written to the resolver's UserChosenProfileKey and sent to
 * telemetry.
 */
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Core.Profile;
using UiPath.Studio.Shell.Licensing;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Shell.LocalizationResources;
using UiPath.Studio.Shell.Profile;

namespace UiPath.Studio.Shell.GettingStarted.ViewModels;

public class ProfileSelectionViewModel : MultiSelectViewModel
{
    /// <summary>
    /// Kept as fields so TryNavigateAway can identify the selected button by reference.
    /// </summary>
    private SelectButtonViewModel _studioButton;
    private SelectButtonViewModel _studioXButton;
    private SelectButtonViewModel _studioProButton;

    private readonly IStudioProfileKeyResolver _studioProfileKeyResolver;
    private readonly IProfileConfigurationService _profileConfigurationService;
    /// <summary>
    /// The Development and StudioPro buttons share these two icon names.
    /// </summary>
    private readonly string _studioLogoIconName = "StudioNewLogoIcon";
    private readonly string _studioLogoInvertedIconName = "StudioNewLogoInvertedIcon";
    private readonly string _studioXLogoIconName = "StudioXNewLogoIcon";
    private readonly string _studioXLogoInvertedIconName = "StudioXNewLogoInvertedIcon";

    public ProfileSelectionViewModel(IMessageBoxService messageBoxService,
        IShellLicenseService shellLicenseService,
        IStudioProfileKeyResolver studioProfileKeyResolver,
        IProfileConfigurationService profileConfigurationService,
        ICachedLicenseService cachedLicenseService) 
        : base(messageBoxService, shellLicenseService, cachedLicenseService)
    {
        _studioProfileKeyResolver = studioProfileKeyResolver;
        _profileConfigurationService = profileConfigurationService;
    }

    public override string PageAnalyticsFriendlyName => "ProfileSelectionPage";

    public override Task Initialize()
    {
        InitializeButtons();

        NextText = strings.LicenseButtonLaunch;
        IsBackVisible = false;
        LargeText = strings.ProfileSelectionPage;
        SmallText = strings.ProfileSelectionPage_Subtitle;
        
        // A single allowed profile is selected automatically. With zero or several buttons,
        // nothing is preselected.
        if (Buttons.Count == 1)
            SelectedButton = Buttons?.First();

        return Task.CompletedTask;
    }

    private void InitializeButtons()
    {
        // All three buttons are created even when their profile is not allowed; only the allowed
        // ones are added below.
        _studioButton = new SelectButtonViewModel
        {
            LargeText = GetProfileName("Development"),
            SmallText = strings.ProfileSelectionPage_StudioButtonDescription,
            Icon = _studioLogoIconName,
            InvertedIcon = _studioLogoInvertedIconName
        };

        _studioProButton = new SelectButtonViewModel
        {
            LargeText = GetProfileName("StudioPro"),
            SmallText = strings.ProfileSelectionPage_StudioProButtonDescription,
            Icon = _studioLogoIconName,
            InvertedIcon = _studioLogoInvertedIconName
        };
        
        _studioXButton = new SelectButtonViewModel
        {
            LargeText = GetProfileName("Business"),
            SmallText = strings.ProfileSelectionPage_StudioXButtonDescription,
            Icon = _studioXLogoIconName,
            InvertedIcon = _studioXLogoInvertedIconName
        };

        // The order of these Add calls sets the display order.
        if (_studioProfileKeyResolver.IsProfileAllowed("StudioPro", _cachedLicenseService.License))
        {
            Buttons.Add(_studioProButton);
        }

        if (_studioProfileKeyResolver.IsProfileAllowed("Development", _cachedLicenseService.License))
        {
            Buttons.Add(_studioButton);
        }

        if (_studioProfileKeyResolver.IsProfileAllowed("Business", _cachedLicenseService.License))
        {
            Buttons.Add(_studioXButton);
        }
    }

    private string GetProfileName(string profileKey)
    {
        var profile = _profileConfigurationService.AvailableProfiles
            .FirstOrDefault(p => p.ProfileKey.Equals(profileKey));

        // Keys are compared with case-sensitive Equals. An unknown key puts an empty display name
        // into the title format.
        return string.Format(strings.AppTitle_StringFormat, profile?.DisplayName ?? string.Empty);
    }

    public override Task<bool> TryNavigateAway()
    {
        string profile = string.Empty;

        // With no matching selection, the profile stays an empty string, which is still stored and
        // reported.
        if (SelectedButton == _studioButton)
        {
            profile = "Development";
        }
        else if (SelectedButton == _studioXButton)
        {
            profile = "Business";
        }
        else if (SelectedButton == _studioProButton)
        {
            profile = "StudioPro";
        }

        _studioProfileKeyResolver.UserChosenProfileKey = profile;

        FireTelemetryEvent("ProfileSelection", ("Value", profile));

        // Always succeeds, so this page never blocks navigation.
        return Task.FromResult(true);
    }
    
    public override bool CanGetBackPage()
    {
        // Back is allowed only when the parent holds more than one back page; with exactly one, it
        // returns false.
        return Parent.BackPages.Count > 1;
    }
}
