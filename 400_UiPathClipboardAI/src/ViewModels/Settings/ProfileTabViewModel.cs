/*
 * Backs the Profile settings tab: it shows the signed-in user, the environment, the plan and the
 * quota, and offers refresh, sign-in, sign-out and copy-user-id commands. Loaded starts
 * RefreshUserAsync, which loads user info first and consumption second. Sign-in reruns that
 * refresh only after a successful login, and sign-out reruns it after every logout that does not
 * throw. The commands start their async work without awaiting it. The tab never reports changes,
 * always validates, and saving does nothing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.ClipboardAI.Properties;
using UiPath.ClipboardAI.Services.Auth;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Activities.Design;
using UiPath.Shared.Extensions;

namespace UiPath.ClipboardAI.ViewModels.Settings;

internal class ProfileTabViewModel : BaseTabViewModel
{
    private readonly bool _isIntegratedApp;
    private readonly IUserIdentityProvider _userIdentityProvider;
    private readonly IUserConsumptionManager _userConsumptionManager;
    private readonly IOidcService _oidcService;
    private readonly IUserIdService _userIdService;
    private readonly IClipboardService _clipboardService;
    private readonly IExceptionService _exceptionService;
    private readonly IConfigService _configService;
    private bool _hasSignedInUser;
    private bool _hasUserConsumption;
    /// <summary>
    /// Starts true, so the view is in its loading state before the first consumption load finishes.
    /// </summary>
    private bool _loadingUserConsumption = true;
    private string _username;
    private string _name;
    private string _currentPlan;
    private string _quota;
    private bool _canSignOut;
    /// <summary>
    /// Starts at DateTime.MinValue, so the first sign-in attempt always passes the two-second
    /// guard.
    /// </summary>
    private DateTime _signInFlowTimeStamp;
    private bool _displayQuota;
    private EnvironmentVersion _environment;
    private bool _showLicenseInfo;
    private bool _showEnvironmentInfo;

    public ProfileTabViewModel(
        bool isIntegratedApp,
        IUserIdentityProvider userIdentityProvider,
        IUserConsumptionManager userConsumptionManager,
        IOidcService oidcService,
        IUserIdService userIdService,
        IClipboardService clipboardService,
        IExceptionService exceptionService,
        IConfigService configService)
    {
        _isIntegratedApp = isIntegratedApp;
        _userIdentityProvider = userIdentityProvider;
        _userConsumptionManager = userConsumptionManager;
        _oidcService = oidcService;
        _userIdService = userIdService;
        _clipboardService = clipboardService;
        _exceptionService = exceptionService;
        _configService = configService;
        // The configured environment is shown until LoadUserInfo replaces it with the signed-in
        // user's environment.
        _environment = configService.Get().Settings.Environment;
        RefreshUserConsumption = new Command(() => LoadUserConsumption().DoNotAwait());
        SignInCommand = new Command(() => SignInAsync().DoNotAwait());
        SignOutCommand = new Command(() => SignOutAsync().DoNotAwait());
        CopyUserId = new Command(CopyId);
    }

    public override int Id => 0;
    public override string Header => Localization.UiPath_ClipboardAI.Profile;
    public override bool HasChanges => false;
    public ICommand RefreshUserConsumption { get; }

    public ICommand SignInCommand { get; }

    public ICommand SignOutCommand { get; }

    public ICommand CopyUserId { get; }

    public bool HasSignedInUser
    {
        get => _hasSignedInUser;
        set => SetIfChanged(value, ref _hasSignedInUser);
    }

    public bool HasUserConsumption
    {
        get => _hasUserConsumption;
        set => SetIfChanged(value, ref _hasUserConsumption);
    }

    public bool DisplayQuota
    {
        get => _displayQuota;
        set => SetIfChanged(value, ref _displayQuota);
    }

    public bool ShowLicenseInfo
    {
        get => _showLicenseInfo;
        set => SetIfChanged(value, ref _showLicenseInfo);
    }

    public bool CanSignOut
    {
        get => _canSignOut;
        set => SetIfChanged(value, ref _canSignOut);
    }

    public bool LoadingUserConsumption
    {
        get => _loadingUserConsumption;
        set => SetIfChanged(value, ref _loadingUserConsumption);
    }

    public string Username
    {
        get => _username;
        set => SetIfChanged(value, ref _username);
    }

    public string Name
    {
        get => _name;
        set => SetIfChanged(value, ref _name);
    }

    public string CurrentPlan
    {
        get => _currentPlan;
        set => SetIfChanged(value, ref _currentPlan);
    }

    public EnvironmentVersion Environment
    {
        get => _environment;
        set => SetIfChanged(value, ref _environment);
    }

    public bool ShowEnvironmentInfo
    {
        get => _showEnvironmentInfo;
        set => SetIfChanged(value, ref _showEnvironmentInfo);
    }

    public string Quota
    {
        get => _quota;
        set => SetIfChanged(value, ref _quota);
    }

    public override Task SaveAsync()
    {
        return Task.CompletedTask;
    }

    public override bool IsValid() => true;

    /// <summary>
    /// Starts the refresh without awaiting it, so the user and plan fields fill in after the tab is
    /// already shown.
    /// </summary>
    public void Loaded()
    {
        RefreshUserAsync().DoNotAwait();
    }

    [SuppressMessage("ApiDesign", "RS0030:Do not use banned APIs", Justification = "This method is the allowed API version")]
    private async Task LoadUserInfo()
    {
#pragma warning disable PC001
        // When the first answer reports an unverified email, the call is repeated with the flag
        // set to true, and that second result replaces the first even if it is null.
        var userInfo = await _userIdentityProvider.GetUserInfoAsync(CancellationToken.None, false);
        if (userInfo?.IsEmailVerified == false)
        {
            userInfo = await _userIdentityProvider.GetUserInfoAsync(CancellationToken.None, true);
        }

        // With no user, the environment falls back to the configured one.
        Environment = userInfo?.LoggedInEnvironment ?? _configService.Get().Settings.Environment;
        // Environment info is hidden for Staging and for the integrated app.
        ShowEnvironmentInfo = Environment != EnvironmentVersion.Staging && !_isIntegratedApp;
        HasSignedInUser = userInfo is not null;
        // Sign-out is offered only to a user who is signed in and is not logged in through the
        // assistant.
        CanSignOut = userInfo != null && !userInfo.IsLoggedInAssistant;
        // With no user, Username and Name keep their earlier values; only HasSignedInUser turns
        // false.
        if (userInfo is not null)
        {
            // The email is wrapped in the UserUnverified format only when verification is
            // explicitly false; a null flag shows the plain email.
            Username = userInfo.IsEmailVerified == false ? string.Format(Localization.UiPath_ClipboardAI.UserUnverified, userInfo.Email) : userInfo.Email;
            Name = userInfo.GetUserFullName();
        }
#pragma warning restore PC001
    }

    private async Task LoadUserConsumption()
    {
        // In the integrated app, no stats are fetched, and LoadingUserConsumption keeps whatever
        // value it already had, which is true on the first load.
        ShowLicenseInfo = !_isIntegratedApp;
        if (!ShowLicenseInfo)
        {
            return;
        }

        LoadingUserConsumption = true;
        var stats = await _userConsumptionManager.GetDisplayStatsAsync(CancellationToken.None);
        // Consumption counts as present only when stats are non-null and carry a message;
        // otherwise loading ends and the plan and quota fields keep their old values.
        HasUserConsumption = stats?.Message != null;
        if (!HasUserConsumption)
        {
            LoadingUserConsumption = false;
            return;
        }

        // An unlimited plan hides the quota and shows the Unlimited text as the plan; any other
        // plan shows its display name. Quota takes the message in both cases.
        DisplayQuota = !stats!.IsUnlimited;
        CurrentPlan = stats.IsUnlimited ? Localization.UiPath_ClipboardAI.Unlimited : stats.Plan.GetDisplayName();
        Quota = stats.Message;
        LoadingUserConsumption = false;
    }

    private async Task SignOutAsync()
    {
        try
        {
            // The refresh runs after every logout, and any failure from logout or refresh goes to
            // the exception service instead of escaping the fire-and-forget command.
            await _oidcService.LogoutAsync(CancellationToken.None);
            await RefreshUserAsync();
        }
        catch (Exception ex)
        {
            _exceptionService.ProcessException(ex);
        }
    }

    private async Task SignInAsync()
    {
        // Repeated clicks are ignored for two seconds: a click 1.5 s after the last attempt
        // returns, while one at 2.5 s starts another login. The timestamp is set before awaiting,
        // so a login that runs longer than two seconds does not block a new attempt.
        if ((DateTime.UtcNow - _signInFlowTimeStamp).TotalSeconds < 2.0)
        {
            return;
        }

        _signInFlowTimeStamp = DateTime.UtcNow;
        try
        {
            // The user data is refreshed only when the login reports success; a declined or failed
            // login leaves the tab unchanged.
            var signedIn = await _oidcService.LoginAsync(CancellationToken.None);
            if (signedIn)
            {
                await RefreshUserAsync();
            }
        }
        catch (Exception ex)
        {
            _exceptionService.ProcessException(ex);
        }
    }

    /// <summary>
    /// User info loads before consumption, so the environment and sign-in state are updated before
    /// the plan is fetched.
    /// </summary>
    private async Task RefreshUserAsync()
    {
        await LoadUserInfo();
        await LoadUserConsumption();
    }

    private void CopyId()
    {
        // Puts the user id on the clipboard as plain text.
        var userId = _userIdService.GetId();
        _clipboardService.SetData(new ClipboardData { Text = userId });
    }
}
