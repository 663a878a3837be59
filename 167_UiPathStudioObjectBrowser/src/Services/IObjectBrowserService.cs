using UiPath.Studio.ObjectBrowser.Models;

namespace UiPath.Studio.ObjectBrowser.Services
{
    /// <summary>
    /// What the object library's services answer in both app domains: the shell's service, and the workflow
    /// domain's service that the shell's one forwards these calls to.
    /// </summary>
    public interface IObjectBrowserService
    {
        /// <summary>The library source of the project's own objects.</summary>
        LibrarySourceModel GetLocalSource();

        /// <summary>Tells that the objects of the sources (by id) changed.</summary>
        void OnContentChanged(params string[] sources);

        ContentModel GetContent(string contentName);

        byte[] GetContentIcon(string contentName);

        ObjectSelection[] GetAvailableObjectSelections();

        ObjectSelection GetContentSelection(string contentName);

        TaxonomyObjectType[] GetTaxonomyTypes();

        ParentValidationResult ValidateParent(string childContentName, LibrarySourceModel source, ObjectModel parent);

        bool IsSupported();

        bool SupportsObjectRecorder();

        bool HasActivitySupport();

        bool HasObjectSelection(LibrarySourceModel source, ObjectModel obj);

        bool HasRecordSelection(LibrarySourceModel source, ObjectModel obj);

        bool HasHighlight(LibrarySourceModel source, ObjectModel obj);

        void TriggerBeginObjectDrag(string type, string[] content);

        void TriggerEndObjectDrag();
    }
}
