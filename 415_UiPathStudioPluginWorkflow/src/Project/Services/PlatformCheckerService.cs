/*
 * Shows and hides a warning info bar for projects that target the legacy framework, and also
 * builds that warning for callers that display it themselves. Governance state and the saved
 * dismissal decide whether the service listens to project events at all. Opening a legacy project
 * closes any bar this service showed, then queues a closable bar through the dispatcher. Updating
 * a project to another framework closes the bar. The id of the shown bar is the only mutable state
 * the handlers share.
 */
using System.Collections.Generic;
using System.Windows;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Plugin.Workflow.Shared.Governance;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Workflow.Project.Services;

public sealed class PlatformCheckerService : IPlatformCheckerService
{
    /// <summary>
    /// Id returned by ShowInfoBar for the bar this service has open; null when none is open, so
    /// ClearInfoBar closes a bar only once.
    /// </summary>
    private int? _infoBarId;

    private readonly IProjectService _projectService;
    private readonly IInfoBarServiceWithNotifications _infoBarServiceWithNotifications;
    private readonly IWorkflowGovernanceService _workflowGovernanceService;
    private readonly IDispatcherService _dispatcherService;
    private readonly ISettingsService _settingsService;
    private readonly IProfile _profile;
    private readonly ICommandBase _doNotShowLegacyProjectInfoBarCommand;
    private readonly ICommandBase _openUrlCommand;

    public PlatformCheckerService(
        IProjectService projectService,
        IInfoBarServiceWithNotifications infoBarServiceWithNotifications,
        IWorkflowGovernanceService workflowGovernanceService,
        IDispatcherService dispatcherService,
        ICommandFactory commandFactory,
        ISettingsService settingsService,
        IUrlService urlService,
        IProfile profile)
    {
        _projectService = projectService;
        _infoBarServiceWithNotifications = infoBarServiceWithNotifications;
        _workflowGovernanceService = workflowGovernanceService;
        _dispatcherService = dispatcherService;
        _settingsService = settingsService;
        _profile = profile;
        // Sets the initial subscriptions from the current settings and governance; the handler
        // below re-evaluates them on each governance change.
        CheckGovernance();

        _workflowGovernanceService.GovernanceStateChanged += (_, _) =>
        {
            CheckGovernance();
        };

        _openUrlCommand = commandFactory.CreateCommand(() =>
        {
            urlService.OpenDocumentation(
                "https://docs.example/studio/lang-{0}/v20{1}/docs/deprecation-of-the-windows-legacy-compatibility");
        }).WithAnalytics("OpenMigrateProjectHelp", null, false);

        _doNotShowLegacyProjectInfoBarCommand = commandFactory.CreateCommand(SaveSettings)
            .WithAnalytics("SaveDoNotShowLegacyProjectInfoBar", null, true);
    }

    private void CheckGovernance()
    {
        // Removing both handlers first means repeated calls never attach duplicates; removing a
        // handler that is not attached does nothing for a C# event.
        _projectService.ProjectOpened -= ProjectService_ProjectOpened;
        _projectService.ProjectUpdated -= ProjectService_ProjectUpdated;

        if (ShouldShowInfoBar())
        {
            _projectService.ProjectOpened += ProjectService_ProjectOpened;
            _projectService.ProjectUpdated += ProjectService_ProjectUpdated;
        }
    }

    private void ProjectService_ProjectUpdated(object? sender, ProjectEventArgs e)
    {
        // Only closes the bar; a project updated to legacy gets no bar until it is opened again.
        if (e.Project.TargetFramework != UiPath.Shared.TargetFramework.Legacy)
        {
            ClearInfoBar();
        }
    }

    private void ProjectService_ProjectOpened(object? sender, ProjectEventArgs e)
    {
        // Closes the bar left from the previous project before deciding about the new one, so a
        // non-legacy project ends with no bar.
        ClearInfoBar();
        if (e.Project.TargetFramework != UiPath.Shared.TargetFramework.Legacy)
        {
            return;
        }

        // The bar is shown later on the dispatcher, and _infoBarId is set only when that queued
        // action runs.
        _dispatcherService.BeginInvoke(() =>
            {
                var message = GetLegacyWarningInfoBarMessage(canClose: true);
                _infoBarId = _infoBarServiceWithNotifications.ShowInfoBar(message);
            },
            true);
    }

    private void ClearInfoBar()
    {
        if (_infoBarId.HasValue)
        {
            _infoBarServiceWithNotifications.CloseInfoBar(_infoBarId);
            _infoBarId = null;
        }
    }

    private void SaveSettings()
    {
        // Persists the dismissal so later ShouldShowInfoBar checks return false; the current
        // subscriptions stay until the next governance change calls CheckGovernance.
        _settingsService.SetInSettingObject<WorkflowPluginSettings>(s => s.DoNotShowLegacyProjectInfoBar = true);
        ClearInfoBar();
    }

    /// <summary>
    /// Returns the non-closable form with only the Learn More button; this ignores the dismissal
    /// setting, so a dismissed user still gets a message here.
    /// </summary>
    public InfoBarMessage? GetLegacyWarningInfoBarMessage()
    {
        if (!ShouldShowNewLegacyProjectWarning())
        {
            return null;
        }

        return GetLegacyWarningInfoBarMessage(canClose: false);
    }

    private InfoBarMessage GetLegacyWarningInfoBarMessage(bool canClose)
    {
        return new(LocalizationResources.strings.InfoBoxMessage_WindowsLegacyCompatibility,
            CreateCommandDescriptions(canClose),
            canClose);
    }

    private IEnumerable<ActionControlDescription> CreateCommandDescriptions(bool canClose)
    {
        yield return new ButtonDescription
        {
            Label = UiPath.Studio.App.Desktop.LocalizationResources.strings.LearnMore_Text,
            Command = _openUrlCommand
        };

        // Don't Show Again is added only to closable messages, which are the ones this service
        // shows through ShowInfoBar.
        if (!canClose)
        {
            yield break;
        }

        yield return new ButtonDescription
        {
            Label = UiPath.Studio.App.Desktop.LocalizationResources.strings.DontShowAgain_Text,
            Command = _doNotShowLegacyProjectInfoBarCommand
        };
    }

    private bool ShouldShowInfoBar()
    { 
        var workflowPluginSettings = _settingsService.GetSettingObject<WorkflowPluginSettings>();
        // Missing settings or an unset flag count as not dismissed, because GetValueOrDefault
        // turns null into false; the warning must also be enabled.
        return (workflowPluginSettings is null || !workflowPluginSettings.DoNotShowLegacyProjectInfoBar.GetValueOrDefault())
            && ShouldShowNewLegacyProjectWarning();
    }

    private bool ShouldShowNewLegacyProjectWarning()
    {
        // Requires both the develop profile and the governance flag; Value is read on every call,
        // so a governance change takes effect on the next check.
        return _profile.IsDevelop() && _workflowGovernanceService.DisplayLegacyFrameworkDeprecation.Value;
    }
}
