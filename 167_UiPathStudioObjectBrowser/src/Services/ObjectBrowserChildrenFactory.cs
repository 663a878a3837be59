/*
 * Supplies child nodes for ObjectNodeModel. It asks the shell service for the objects under the
 * parent's model within the parent's source, then wraps each result in a new ObjectNodeModel that
 * points back to this factory and to the parent. GetChildrenByParentType and GetChildTypes are
 * virtual, so a subclass can change what gets listed.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Contracts;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.NodeModels;

namespace UiPath.Studio.ObjectBrowser.Services
{
    public class ObjectBrowserChildrenFactory : IObjectBrowserChildrenFactory
    {
        protected readonly IObjectBrowserShellService _browserService;

        public ObjectBrowserChildrenFactory(IObjectBrowserShellService browserService)
        {
            _browserService = browserService;
        }

        public IReadOnlyCollection<IObjectNodeModel> GetChildren(IObjectNodeModel parent)
        {
            // ToList materializes the projection, so each child node is created once rather than
            // on every enumeration.
            return GetChildrenInternal(GetChildrenByParentType, parent).ToList();
        }

        public virtual ObjectModel[] GetChildrenByParentType(IObjectNodeModel parent)
        {
            return GetChildrenInternal(parent);
        }

        public virtual IEnumerable<string> GetChildTypes(string parentType)
        {
            return Utils.GetChildTypes(parentType);
        }

        protected ObjectModel[] GetChildrenInternal(IObjectNodeModel parent)
        {
            // A parent without a source has no children, and the shell service is not called.
            if (parent.Source == null)
            {
                return new ObjectModel[0];
            }
            return _browserService.GetObjects(parent.Source, parent?.GetObjectModel());
        }

        protected IEnumerable<IObjectNodeModel> GetChildrenInternal(System.Func<IObjectNodeModel, ObjectModel[]> getChildren, IObjectNodeModel parent)
        {
            return getChildren(parent).Select(a => CreateNode(a, parent));
        }

        protected IObjectNodeModel CreateNode(ObjectModel model, IObjectNodeModel objectNodeModel)
        {
            return new ObjectNodeModel(this, model, objectNodeModel);
        }
    }
}
