/*
 * Declares a project-reference action UI service that exposes the activity UI service as a
 * property.
 */
namespace UiPath.Studio.ObjectBrowser.ProjectReferences.ViewModels.Interfaces
{
    using Contracts.Desktop;
    using Models.Interfaces;

    public interface IProjectReferencesUiService : IActionUiService<IProjectReferenceModel>
    {
        IActivityWithReferenceUiService ActivityUiService { get; }
    }
}
