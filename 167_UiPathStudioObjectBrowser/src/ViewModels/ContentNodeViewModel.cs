/*
 * Defines a leaf tree node that displays one content item of an object node and supports only
 * being dragged. The constructor looks up the item by its model name through the shell service to
 * get its display name, description and icon. If no display name is found, the node shows a dimmed
 * placeholder instead. Dragging is allowed only while the application state service permits edits.
 * Any property change on that service refreshes the Cursor binding. Drag data is handed to the
 * parent node, and every drop, copy, publish and extract operation is refused.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.MVVM.Commands;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.Plugin.Workflow.Shared;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    public class ContentNodeViewModel : TreeNodeViewModel<INodeModel>, IContentViewModel
    {
        private const string UnknownDescriptorIconKey = "UnknownDescriptorIcon";
        /// <summary>
        /// Opacity applied only to placeholders for content that could not be resolved.
        /// </summary>
        private const double UnknownDesciptorOpacity = 0.5;

        private readonly IObjectBrowserShellService _browserService;
        private readonly IApplicationStateService _stateService;

        public ContentNodeViewModel(ObjectNodeViewModel parent, IContentModel model, IObjectBrowserShellService browserService, IResourceIconsService resourceIconsService, IApplicationStateService stateService, DrawingImage icon = null)
            : base(parent, model, icon, resourceIconsService)
        {
            _browserService = browserService;
            _stateService = stateService;
            // Subscribes so that Cursor is re-read when edit permission changes.
            _stateService.PropertyChanged += StateService_PropertyChanged;
            GetContent(model);
        }

        public Cursor Cursor
        {
            get
            {
                // Hand signals that the node can be dragged, and Arrow signals that it cannot.
                // Both follow CanBeginDrag.
                if (!CanBeginDrag())
                {
                    return Cursors.Arrow;
                }

                return Cursors.Hand;
            }
        }

        private void GetContent(IContentModel model)
        {
            var content = _browserService.GetContent(model.Name);
            DisplayName = content?.DisplayName;

            // Covers both a failed lookup (null content) and content with an empty display name.
            // In either case the node gets the unknown-descriptor icon, name and tooltip at 0.5
            // opacity.
            if (string.IsNullOrEmpty(DisplayName))
            {
                Icon = GetIcon(UnknownDescriptorIconKey);
                DisplayName = Resources.UnknownUIDescriptor_Name;
                Tooltip = Resources.UnknownUIDescriptor_Tooltip;
                ItemOpacity = UnknownDesciptorOpacity;
            }
            else
            {
                // Icon failures do not stop the node from showing: TryGetIcon returns null and the
                // node has no icon.
                Icon = TryGetIcon(model.Name);
                Tooltip = content?.Description;
            }
        }

        public bool CanBePublished => false;

        public TaskCommand PublishCommand => null;

        public bool CanBeExtracted => false;

        public TaskCommand ExtractLibraryCommand => null;

        public virtual bool CanBeginDrag()
        {
            // Virtual, so a derived node can change whether dragging is allowed; Cursor follows
            // the result.
            return _stateService.AllowEditOperations;
        }

        public void AcceptDrop(System.Windows.IDataObject draggedDataObject)
        {
        }

        public bool CanCopyObject()
        {
            return false;
        }

        public Task AcceptObject(ObjectModel objectNode, LibrarySourceModel source, bool copyChilds)
        {
            return Task.CompletedTask;
        }

        public bool CanAcceptDrop(System.Windows.IDataObject draggedDataObject)
        {
            return false;
        }

        public bool CanAcceptObject(ObjectModel objectNode, LibrarySourceModel source)
        {
            return false;
        }

        /// <summary>
        /// Drag payload work is forwarded to the parent when the parent implements the drag-events
        /// interface. Otherwise nothing is set.
        /// </summary>
        public void SetDragDropData(System.Windows.IDataObject data)
        {
            (Parent as IObjectBrowserNodeDragEvents)?.SetDragDropData(data);
        }

        public void StartSetDragDropContent(System.Windows.IDataObject data)
        {
            (Parent as IObjectBrowserNodeDragEvents)?.StartSetDragDropContent(data);
        }

        private void StateService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Raised for every state-service property, not just AllowEditOperations.
            OnPropertyChanged(nameof(Cursor));
        }

        private DrawingImage TryGetIcon(string name)
        {
            try
            {
                // The icon bytes from the shell service are wrapped in CrossDomainImageData and
                // converted into a DrawingImage.
                return CrossDomainImageHelper.FromCrossDomainData(new CrossDomainImageData()
                { Data = _browserService.GetContentIcon(name) });
            }
            catch (Exception e)
            {
                // The exception is logged through Trace and not rethrown.
                Trace.TraceError(e.ToString());
                return null;
            }
        }
    }
}
