namespace UiPath.Studio.Shell.Onboarding.ViewModels
{
    /// <summary>The onboarding page that picks the source control plug-ins; it makes its own page.</summary>
    public interface ISourceControlPluginSelectionViewModel : ICreatePageControl
    {
    }
}
