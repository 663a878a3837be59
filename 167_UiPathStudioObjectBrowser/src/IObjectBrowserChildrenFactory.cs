/*
 * Supplies a parent node's child object models and the child type names that a parent type string
 * allows.
 */
using System.Collections.Generic;
using UiPath.Studio.ObjectBrowser.NodeModels;

namespace UiPath.Studio.ObjectBrowser
{
    public interface IObjectBrowserChildrenFactory
    {
        IReadOnlyCollection<IObjectNodeModel> GetChildren(IObjectNodeModel parent);

        IEnumerable<string> GetChildTypes(string parentType);
    }
}
