/*
 * Base for the onboarding view models: it loads the template onboarding settings once in the
 * constructor and builds a command that opens a help URL. Subclasses read and change the shared
 * settings object and persist it through the settings wrapper; each supplies only the URL suffix.
 */
using System.Windows.Input;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Settings.Models;
using UiPath.Studio.Shared.Utilities;
using UiPath.UI.Shared;

namespace UiPath.Studio.Plugin.Workflow.TemplateValues.ViewModels;

internal abstract class TemplateOnboardingViewModelBase : NotifyPropertyChangedImpl
{
    protected readonly ISettingsServiceWrapper _settingsServiceWrapper;
    private readonly IUrlService _urlService;

    protected internal abstract string FindOutMoreUrlSufix { get; }
    public ICommand FindOutMoreCommand { get; }

    protected readonly TemplateOnboardingSettings _templateOnboardSettings;

    public TemplateOnboardingViewModelBase(ISettingsServiceWrapper settingsServiceWrapper, ICommandFactory commandFactory, IUrlService urlService)
    {
        _settingsServiceWrapper = settingsServiceWrapper;
        _urlService = urlService;
        // If the plugin settings or their TemplateOnboardingSettings are null, a new default
        // object is used, so subclasses never see null; a later save persists that new object.
        _templateOnboardSettings = _settingsServiceWrapper.GetWorkflowPluginSettings()?.TemplateOnboardingSettings ?? new();
        FindOutMoreCommand = commandFactory.CreateCommand(FindOutMoreExecute);
    }

    /// <summary>
    /// The suffix is read only when the command runs, not in the constructor, so the subclass
    /// override is in place by then; the format string plus the suffix goes to UrlHelper.GetHelpUrl
    /// before it is opened.
    /// </summary>
    private void FindOutMoreExecute() => _urlService.OpenUrl(UrlHelper.GetHelpUrl(_urlService.StudioHelpUrlFormat + FindOutMoreUrlSufix));
}
