/*
 * Fills a drag's data object from the first dragged item only. An entities store node puts an
 * empty entity array under a raw-object key, and an entity node puts its single model there.
 * Queue, asset and process nodes store a data-id key that names a second key, and the name or
 * process key sits under that second key. Any other item, or no item, gives no drag effect.
 * Otherwise the tree's data context, if it is an ICloudViewModel, is told the drag started.
 */
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using ActiproSoftware.Windows.Controls.Grids;
using UiPath.DataService.Core.Models;
using UiPath.Studio.Orchestrator.Cloud.ViewModels;
using UiPath.Studio.Orchestrator.Entities.ViewModels;
using UiPath.Studio.Orchestrator.Folders.ViewModels;

namespace UiPath.Studio.Orchestrator.Cloud.Views
{
    public class ResourcesTreeItemAdapter : TreeListBoxItemAdapter
    {
        public override DragDropEffects InitializeDataObject(TreeListBox sourceControl, IDataObject dataObject, IEnumerable<object> items)
        {
            var effects = DragDropEffects.Copy | DragDropEffects.Link;

            switch (items.FirstOrDefault())
            {
                case EntitiesStoreViewModel _:
                    dataObject.SetData("RawObjectDragKey", new Entity[0]);
                    break;

                case EntityNodeViewModel entity:
                    dataObject.SetData("RawObjectDragKey", new[] {entity.Model});
                    break;

                // The first SetData names the key under which the second SetData stores the value,
                // so a reader looks up the data-id key first.
                case QueueResourceViewModel queue:
                    dataObject.SetData("DataIdDragKey", "3c1ba64e-b67e-45de-870d-42dc043690bd");
                    dataObject.SetData("3c1ba64e-b67e-45de-870d-42dc043690bd", queue.Name);
                    break;

                case AssetResourceViewModel asset:
                    dataObject.SetData("DataIdDragKey", "dcc8c11e-9e8d-4b78-8d9b-c9b477bbea9e");
                    dataObject.SetData("dcc8c11e-9e8d-4b78-8d9b-c9b477bbea9e", asset.Name);
                    break;

                case ProcessResourceViewModel process:
                    dataObject.SetData("DataIdDragKey", "c5afccd8-848d-47ab-b7ab-70dfda06afef");
                    dataObject.SetData("c5afccd8-848d-47ab-b7ab-70dfda06afef", process.ProcessKey);
                    break;

                default:
                    effects = DragDropEffects.None;
                    break;
            }

            // The view model is notified only when a payload was set.
            if (effects != DragDropEffects.None)
            {
                (sourceControl.DataContext as ICloudViewModel)?.OnDragStarted(dataObject);
            }

            return effects;
        }
    }
}
