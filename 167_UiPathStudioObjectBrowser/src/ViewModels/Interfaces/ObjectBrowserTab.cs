/*
 * Lists the two Object Browser tabs that SetActiveTab can select.
 */
namespace UiPath.Studio.ObjectBrowser.ViewModels.Interfaces
{
    public enum ObjectBrowserTab
    {
        Descriptors,
        ProjectReferences
    }
}
