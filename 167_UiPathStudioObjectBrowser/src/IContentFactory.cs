/*
 * Produces the content models that belong under a given object node model.
 */
using System.Collections.Generic;
using UiPath.Studio.ObjectBrowser.NodeModels;

namespace UiPath.Studio.ObjectBrowser
{
    public interface IContentFactory
    {
        IReadOnlyCollection<IContentModel> GetContentChildren(IObjectNodeModel parent);
    }
}
