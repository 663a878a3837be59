/*
 * Declares a reloadable panel contract and the solution project kinds.
 */
namespace UiPath.Studio.Contracts.Desktop.Solutions;

public interface ISolutionResourcesPanel
{
    void ReloadPanel();
}

public enum SolutionProjectType
{
    Process,
    WebApp
}
