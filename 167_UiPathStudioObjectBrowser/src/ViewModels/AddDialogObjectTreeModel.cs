/*
 * Restricts an object tree that supports adding to the one library source given to the
 * constructor, so listing and adding both use it; extraction from this tree is turned off.
 */
namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    /// <summary>
    /// Designtime ObjectTree model for the add element dialog.
    /// </summary>
    public class AddDialogObjectTreeModel : ObjectTreeViewModelWithAdd
    {
        protected Models.LibrarySourceModel _librarySource;

        public AddDialogObjectTreeModel(ObjectTreeViewModelLocalServices services, Models.LibrarySourceModel librarySource = null) : base(services)
        {
            _librarySource = librarySource;
            _canExtractFromThisTree = false;
        }

        protected override Models.LibrarySourceModel[] GetLibrarySources()
        {
            // A null source yields a one-element array holding null.
            return new Models.LibrarySourceModel[] { _librarySource };
        }

        protected override Models.LibrarySourceModel GetSourceModelOnAdd()
        {
            return _librarySource;
        }
    }
}
