using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.ObjectBrowser.ActivitiesApi;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.Plugin.Workflow.Services;

namespace UiPath.Studio.ObjectBrowser.Services
{
    /// <summary>
    /// The object library's service in the shell's app domain: its sources (project, machine, packages), its objects
    /// and their content (through the workflow domain's service), and its dialogs. The workflow domain calls it back
    /// through the *CrossDomain members.
    /// </summary>
    public interface IObjectBrowserShellService : IObjectBrowserService
    {
        event Action ContentChanged;

        void Initialize();

        LibrarySourceModel GetMachineSource();

        LibrarySourceModel[] GetLibrarySources();

        LibrarySourceModel GetLocalSourceForPath(string path);

        LibrarySourceModel[] GetPackageSources();

        bool IsMachineSource(LibrarySourceModel source);

        string GetMachinePath();

        void InvalidateCache();

        void UpdateObjectBrowserEnabled();

        bool HasModernSupport();

        ObjectModel[] GetObjects(LibrarySourceModel source, ObjectModel parent = null);

        Task<ObjectModel[]> GetObjectsAsync(LibrarySourceModel source, ObjectModel parent = null);

        Task<ObjectModel[]> GetObjectsRecursiveAsync(LibrarySourceModel source, ObjectModel parent = null);

        Task<ObjectModel> Get(LibrarySourceModel source, string reference);

        Task<ObjectModel> GetParent(LibrarySourceModel source, string reference);

        Task<ObjectModel> GetParentOfType(LibrarySourceModel source, string reference, string objectType);

        Task<string> GetObjectPath(LibrarySourceModel source, ObjectModel objectModel);

        Task<string[]> GetObjectPaths(LibrarySourceModel source, ObjectModel objectModel);

        ContentModel[] GetContent(LibrarySourceModel source, string reference);

        Task<ContentModel[]> GetContentAsync(LibrarySourceModel source, string reference);

        Task<string> GetContentData(LibrarySourceModel source, ObjectModel model, string contentName);

        Task<string[]> GetImages(LibrarySourceModel source, string reference, string content);

        Task<byte[]> GetImage(LibrarySourceModel source, string imageRef);

        /// <summary>The other references that the ones given are known by (such as a package's file name).</summary>
        Task<IReadOnlyCollection<string>> GetReferenceAliases(string[] references, bool checkExists = false, CancellationToken ct = default);

        /// <summary>The error text when the name is taken under the parent, else null.</summary>
        string NameExists(LibrarySourceModel source, string name, string parentRef);

        Task<string> NameExistsAsync(LibrarySourceModel source, string name, string parentRef, CancellationToken ct);

        Task<ObjectModel> Save(LibrarySourceModel source, ObjectModel model);

        Task Delete(LibrarySourceModel source, ObjectModel model);

        Task<ObjectModel> CopyObject(LibrarySourceModel source, LibrarySourceModel destination, string sourceRef, ObjectModel destinationData,
            bool copyChilds = true);

        void FocusObject(string sourceId, string objectReference);

        void SaveAllDocuments();

        void NotifyFileSystemChanged(params string[] sources);

        Task<ObjectCreateCriteria> ShowObjectCreateWindow(ObjectCreateCriteria criteria, LibrarySourceModel source = null);

        AppDomainAwaitable<ObjectCreateCriteria> ShowObjectCreateWindowCrossDomain(ObjectCreateCriteria criteria, LibrarySourceModel source = null);

        Task<bool?> ShowContentEditor(string sourceId, string objectReference, string contentName, IntPtr owner = default);

        Task<bool?> ShowReuseObjectDialog(string objectReference, bool addingToLibrary);

        AppDomainAwaitable<bool?> ShowReuseObjectDialogCrossDomain(string objectReference, bool addingToLibrary);

        Task<bool?> ShowEditLinkedObjectDialog(string objectReference, bool isReindicating);

        AppDomainAwaitable<bool?> ShowEditLinkedObjectDialogCrossDomain(string objectReference, bool isReindicating);

        AppDomainAwaitable<bool?> ShowSaveChangesConfirmationCrossDomain(IntPtr owner);

        AppDomainAwaitable<bool?> ShowDiscardChangesConfirmationCrossDomain(IntPtr owner);

        Task<bool?> ShowObjectSelection(LibrarySourceModel source, ObjectModel obj);

        Task<bool?> ShowObjectRecorder(LibrarySourceModel source, ObjectModel obj, string selectionName);

        Task ShowHighlight(LibrarySourceModel source, ObjectModel obj);
    }
}
