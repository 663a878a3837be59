/*
 * Object tree for the local machine source: it asks the browser service for a single machine
 * source, always shows all versions and turns drag-and-drop preparation for activities into
 * no-ops.
 */
using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.ViewModels.Interfaces;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    public class ObjectMachineSourceViewModel : ObjectTreeViewModelBase, IObjectMachineSourceViewModel
    {
        protected LibrarySourceModel _librarySource;

        public ObjectMachineSourceViewModel(ObjectTreeViewModelMachineServices services)
            : base(services)
        {
        }
        
        /// <summary>
        /// Delegates directly to the browser service.
        /// </summary>
        public bool IsSupported()
        {
            return _browserService.IsSupported();
        }

        public override bool ShowAllVersions => true;

        /// <summary>
        /// Always a one-element array. A null source from the service would become a null element,
        /// not an empty array.
        /// </summary>
        protected override LibrarySourceModel[] GetLibrarySources()
        {
            return new[] { _browserService.GetMachineSource() };
        }

        /// <summary>
        /// Both drag hooks are empty, so dragging a node attaches no activity data and notifies
        /// nothing.
        /// </summary>
        protected override void PrepareDragDropDataForActivities(IObjectBrowserNodeDragEvents node, IDataObject data) { }

        protected override Task NotifyActivitiesAboutDrag(IObjectBrowserNodeViewModel node)
        {
            return Task.CompletedTask;
        }
    }
}
