/*
 * Onboarding view model whose DontShowAgain reads and writes the ConsumerOnboardingDontShowAgain
 * flag on the settings object loaded by the base class, and whose URL suffix picks the help page
 * that the base command opens.
 */
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.UI.Shared;

namespace UiPath.Studio.Plugin.Workflow.TemplateValues.ViewModels;

internal sealed class TemplateConsumerOnboardingViewModel : TemplateOnboardingViewModelBase
{
    public bool DontShowAgain
    {
        get => _templateOnboardSettings.ConsumerOnboardingDontShowAgain;
        set
        {
            // Setting the current value again is ignored, so no save happens.
            if (value != _templateOnboardSettings.ConsumerOnboardingDontShowAgain)
            {
                _templateOnboardSettings.ConsumerOnboardingDontShowAgain = value;
                // The whole TemplateOnboardingSettings object is saved, which also writes back its
                // creator flag with whatever value it holds in memory.
                _settingsServiceWrapper.SaveWorkflowPluginSetting("TemplateOnboardingSettings", _templateOnboardSettings);
            }
        }
    }

    protected internal override string FindOutMoreUrlSufix => "/docs/project-templates";

    public TemplateConsumerOnboardingViewModel(ISettingsServiceWrapper settingsServiceWrapper, ICommandFactory commandFactory, IUrlService urlService)
        : base(settingsServiceWrapper, commandFactory, urlService) { }
}
