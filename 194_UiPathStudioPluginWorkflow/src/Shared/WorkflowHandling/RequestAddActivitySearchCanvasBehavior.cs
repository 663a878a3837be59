/*
 * Hooks the designer's canvas presenter so that drag-enter and drop run the owner's drag and drop
 * behaviors, and turns a drop into an add-activity request. Execute stores the owner, looks up the
 * presenter named designerPresenter and subscribes to the view's Loaded and Unloaded events.
 * Loaded attaches the canvas handlers, and Unloaded detaches everything and clears the stored
 * references. On drop the add request is not sent at once: a callback is stored in
 * ActivityPlaceholderFactory.Setup, and it reads the drag data when it is invoked.
 */
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Activities.Presentation.View;
using System.Activities.Presentation.ViewState;
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.Plugin.Workflow.Contracts.Search;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Plugin.Workflow.Search.TypeCache.Models;
using ActivityLocation = UiPath.Studio.Plugin.Workflow.Shared.Search.ActivityLocation;
using ActivityParameters = UiPath.Studio.Plugin.Workflow.Shared.Search.ActivityParameters;

namespace UiPath.Studio.Plugin.Workflow.Shared.WorkflowHandling
{
    public sealed class RequestAddActivitySearchCanvasBehavior : IDesignerInitializationBehavior,
                                                       ICustomDesignerBehavior<object>
    {
        private static string _canvasElementName = "designerPresenter";
        private ContentPresenter _canvasElement;
        private IDesignerOwner _designerOwner;
        private DesignerView _designerView;
        public void Execute(IDesignerOwner designerOwner, object contextObject)
        {
            _designerOwner = designerOwner;
            // The presenter is looked up only once, here; if the view has no element with that
            // name it stays null and Loaded attaches nothing.
            _canvasElement = GetCanvasElement(designerOwner);
            _designerView = _designerOwner.GetDesignerView();
            _designerView.Loaded += DesignerView_Loaded;
            _designerView.Unloaded += DesignerView_Unloaded;
        }

        private void DesignerView_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_canvasElement is not null)
            {
                _canvasElement.PreviewDragEnter -= Canvas_PreviewDragEnter;
                _canvasElement.PreviewDrop -= Canvas_PreviewDrop;
            }

            if(_designerView is not null)
            {
                _designerView.Loaded -= DesignerView_Loaded;
                _designerView.Unloaded -= DesignerView_Unloaded;
            }

            // Loaded is detached as well, so Execute has to run again to hook a reloaded view.
            _designerView = null;
            _designerOwner = null;
            _canvasElement = null;
        }

        private void DesignerView_Loaded(object sender, RoutedEventArgs e)
        {
            if (_canvasElement is null)
            {
                return;
            }

            _canvasElement.PreviewDragEnter += Canvas_PreviewDragEnter;
            _canvasElement.PreviewDrop += Canvas_PreviewDrop;
        }

        /// <summary>
        /// Returns the string stored under the DataIdDragKey drag format, or null when that format
        /// is absent.
        /// </summary>
        private string GetDataId(DragEventArgs args) => args.Data.GetData("DataIdDragKey")?.ToString();

        private ContentPresenter GetCanvasElement(IDesignerOwner owner) => owner.GetDesignerView().FindName(_canvasElementName) as ContentPresenter;

        private void Canvas_PreviewDrop(object sender, DragEventArgs args)
        {
            _designerOwner.ExecuteDropBehaviors(args);
            _designerOwner.GetService<IModelItemsManager>()?.UpdateIdRefs();

            ActivityPlaceholderFactory.Setup = () =>
            {
                var dataId = GetDataId(args);
                // With no data id, the request falls back to the dragged workflow item's type
                // name.
                if (string.IsNullOrWhiteSpace(dataId))
                {
                    var itemTypeName = args.Data.GetData(DragDropHelper.WorkflowItemTypeNameFormat)?.ToString();
                    (_designerOwner as IWorkflowDesigner)?.RequestAddActivity(new DroppedActivityEventArgs(itemTypeName));
                }
                else
                {
                    // Otherwise the data id also names a second drag format, whose value becomes
                    // the parameter data, and the request is flagged as new.
                    var context = new ActivitySearchContext()
                    {
                        IsNew = true,
                        Parameters = new ActivityParameters()
                        {
                            DataId = dataId,
                            Data = args.Data.GetData(dataId)?.ToString()
                        }
                    };

                    // When a placeholder element with a model item exists, the activity goes into
                    // that container at the placeholder's insert index; otherwise no location is
                    // sent.
                    if (ActivityPlaceholderFactory.Element?.ModelItem?.GetCurrentValue() is { } targetModelItem)
                    {
                        context.Location = new ActivityLocation()
                        {
                            ContainerIdRef = WorkflowViewState.GetIdRef(targetModelItem),
                            InsertIndex = ActivityPlaceholderFactory.InsertIndex
                        };
                    }

                    (_designerOwner as IWorkflowDesigner)?.RequestAddActivity(context);
                }
            };
        }

        private void Canvas_PreviewDragEnter(object sender, DragEventArgs args)
        {
            _designerOwner.ExecuteDragBehaviors(args);
        }
    }
}
