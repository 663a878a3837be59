/*
 * Declares the main Object Browser view model: an enable flag, the objects and project references
 * trees, a reset, and active tab switching.
 */
namespace UiPath.Studio.ObjectBrowser.ViewModels.Interfaces
{
    using ProjectReferences.ViewModels.Interfaces;

    public interface IObjectBrowserMainViewModel
    {
        bool IsObjectBrowserEnabled { get; set; }

        IObjectMainTreeViewModel ObjectsViewModel { get; }

        IProjectReferencesTreeViewModel ProjectReferences { get;  }

        void Reset();

        void SetActiveTab(ObjectBrowserTab tab);
    }
}
