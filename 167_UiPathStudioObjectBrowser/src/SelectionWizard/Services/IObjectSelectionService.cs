using System.Threading.Tasks;
using UiPath.Studio.ObjectBrowser.ActivitiesApi;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.Services;

namespace UiPath.Studio.ObjectBrowser.SelectionWizard.Services
{
    /// <summary>
    /// The object selections that activity packages register (indicating and recording objects), by selection name.
    /// </summary>
    public interface IObjectSelectionService
    {
        ObjectSelectionDescription GetSelectionDescription(string selectionName);

        Task<bool?> ShowObjectSelection(LibrarySourceModel source, ObjectModel obj);

        Task<bool?> ShowRecorder(LibrarySourceModel source, ObjectModel obj, string selectionName, ISelectionWizard wizard, IObjectBrowserWorkflowService wfService);

        void RegisterObjectSelection(ObjectSelectionDescription desc);

        bool HasObjectSelection(ObjectModel obj);

        bool HasRecordSelection(ObjectModel obj);

        ObjectSelection[] GetAvailableObjectSelections();
    }
}
