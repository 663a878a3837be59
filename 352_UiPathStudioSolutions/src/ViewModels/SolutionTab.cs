/*
 * Names the two tabs: solution and project.
 */
namespace UiPath.Studio.Solutions.ViewModels {
    public enum SolutionTab {
        Solution,
        Project
    }
}
