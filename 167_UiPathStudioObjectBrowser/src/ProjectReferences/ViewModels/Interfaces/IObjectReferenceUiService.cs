namespace UiPath.Studio.ObjectBrowser.ProjectReferences.ViewModels.Interfaces
{
    using Contracts.Desktop;
    using Models.Interfaces;

    /// <summary>
    /// UI service of the object reference nodes of the project references tree (navigate to the object).
    /// </summary>
    public interface IObjectReferenceUiService : IActionUiService<IProjectReferenceModel>
    {
    }
}
