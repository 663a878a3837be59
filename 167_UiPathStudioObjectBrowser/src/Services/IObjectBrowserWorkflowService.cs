using System;
using System.Activities;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.ObjectBrowser.Interfaces;
using UiPath.Studio.ObjectBrowser.Models;

namespace UiPath.Studio.ObjectBrowser.Services
{
    /// <summary>
    /// The object library as the workflow domain sees it: the libraries' objects, the activities that refer to
    /// them, and the shell's dialogs that it forwards to.
    /// </summary>
    public interface IObjectBrowserWorkflowService : IObjectBrowserService, IObjectBrowserRepositoryReader
    {
        /// <summary>Null when the name is free under the parent, else the reference of the object that has it.</summary>
        string NameExists(LibrarySourceModel source, string name, string parentRef);

        bool HasObject(string reference);

        /// <summary>Whether the designer is one of an activity that can refer to library objects.</summary>
        bool IsObjectReferencesDesigner(DependencyObject designer);

        bool HasObjectReferences(Activity activity);

        /// <summary>The references of the library objects that the activity uses.</summary>
        string[] GetObjectReferences(Activity activity);

        void FocusObject(string sourceId, string objectReference);

        Task AddToLibrary(DependencyObject designer);

        Task UnlinkFromLibrary(DependencyObject designer);

        Task RefreshLibraryContent(DependencyObject designer);

        Task<bool?> ShowSaveChangesConfirmation(IntPtr owner);

        Task<bool?> ShowDiscardChangesConfirmation(IntPtr owner);
    }
}
