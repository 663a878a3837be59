/*
 * Onboarding view model whose DontShowAgain reads and writes the CreatorOnboardingDontShowAgain
 * flag on the settings object loaded by the base class, and whose URL suffix picks the help page
 * that the base command opens.
 */
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.UI.Shared;

namespace UiPath.Studio.Plugin.Workflow.TemplateValues.ViewModels;

internal sealed class TemplateCreatorOnboardingViewModel : TemplateOnboardingViewModelBase
{
    public bool DontShowAgain
    {
        get => _templateOnboardSettings.CreatorOnboardingDontShowAgain;
        set
        {
            // Setting the current value again is ignored, so no save happens.
            if (value != _templateOnboardSettings.CreatorOnboardingDontShowAgain)
            {
                _templateOnboardSettings.CreatorOnboardingDontShowAgain = value;
                // The whole settings object is saved, so the consumer flag it holds is written
                // back alongside this one.
                _settingsServiceWrapper.SaveWorkflowPluginSetting("TemplateOnboardingSettings", _templateOnboardSettings);
            }
        }
    }

    /// <summary>
    /// The part after # points the link at a section of the same page the consumer model links to.
    /// </summary>
    protected internal override string FindOutMoreUrlSufix => "/docs/project-templates#creating-a-template";

    public TemplateCreatorOnboardingViewModel(ISettingsServiceWrapper settingsServiceWrapper, ICommandFactory commandFactory, IUrlService urlService)
        : base(settingsServiceWrapper, commandFactory, urlService) { }
}
