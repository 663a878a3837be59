/*
 * Holds one creation delegate for each kind of tree node view model, from library collections down
 * to elements. Code that builds the tree can then take a single dependency instead of six separate
 * factories.
 */
namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    public class NodeViewModelFactories
    {
        public NodeViewModelFactories(
            LibraryCollectionViewModel.Factory libraryCollection,
            LibraryViewModel.Factory library,
            ApplicationViewModel.Factory app,
            AppVersionViewModel.Factory appVersion,
            ScreenViewModel.Factory screen,
            ElementViewModel.Factory element)
        {
            LibraryCollection = libraryCollection;
            Library = library;
            App = app;
            AppVersion = appVersion;
            Screen = screen;
            Element = element;
        }

        /// <summary>
        /// Each property returns, unchanged, the delegate given to the constructor.
        /// </summary>
        public LibraryCollectionViewModel.Factory LibraryCollection { get; }
        public LibraryViewModel.Factory Library { get; }
        public ApplicationViewModel.Factory App { get; }
        public AppVersionViewModel.Factory AppVersion { get; }
        public ScreenViewModel.Factory Screen { get; }
        public ElementViewModel.Factory Element { get; }
    }
}
