/*
 * Factory whose Create builds a collection of toolbox item models.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Toolbox
{
    public interface ICategoryModelCollectionFactory
    {
        ICollection<ToolboxItemModel> Create();
    }
}
