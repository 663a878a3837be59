/*
 * Builds the child content models of an object node by asking the shell browser service for that
 * node's content and wrapping each returned entry in a ContentNodeModel linked back to the node.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.Services;

namespace UiPath.Studio.ObjectBrowser
{
    public class ContentFactory : IContentFactory
    {
        private readonly IObjectBrowserShellService _browserService;

        public ContentFactory(IObjectBrowserShellService browserService)
        {
            _browserService = browserService;
        }

        public IReadOnlyCollection<IContentModel> GetContentChildren(IObjectNodeModel parent)
        {
            // The service is queried by the parent's Source and Reference, and ToList runs the
            // query once, so callers can enumerate the result repeatedly without calling the
            // service again.
            return
                _browserService.GetContent(parent.Source, parent.Reference)
                .Select(s => new ContentNodeModel(s, parent))
                .ToList();
        }
    }
}
