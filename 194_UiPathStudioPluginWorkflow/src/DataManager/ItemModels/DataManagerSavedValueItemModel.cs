/*
 * Data Manager tree node for a saved value, built from an icon, a display name and the source
 * model item it stands for.
 */
using System.Activities.Presentation.Model;
using System.Windows.Media;

namespace UiPath.Studio.Plugin.Workflow.DataManager.ItemModels
{
    public class DataManagerSavedValueItemModel : DataManagerItemModel
    {
        public DataManagerSavedValueItemModel(DrawingImage icon, string name, ModelItem sourceModelItem) : base(icon, sourceModelItem)
        {
            Name = name;
        }
    }
}
