/*
 * Declares an asynchronous selection wizard whose Init receives the library source, selection
 * description, captured-objects view model, object and workflow service, and whose Show presents
 * it.
 */
namespace UiPath.Studio.ObjectBrowser.SelectionWizard.Services
{
    using System.Threading.Tasks;
    using ActivitiesApi;
    using Models;
    using UiPath.Studio.ObjectBrowser.SelectionWizard.ViewModels;

    public interface ISelectionWizard
    {
        Task Init(LibrarySourceModel source, ObjectSelectionDescription selection, ICapturedObjectsViewModel capturedViewModel, ObjectModel obj, ObjectBrowser.Services.IObjectBrowserWorkflowService wfService);

        Task Show();
    }
}
