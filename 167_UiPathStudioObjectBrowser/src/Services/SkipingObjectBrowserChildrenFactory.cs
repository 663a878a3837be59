using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.NodeModels;

namespace UiPath.Studio.ObjectBrowser.Services
{
    /// <summary>
    /// Builds a tree that skips the AppVersion level, so screens show directly under their
    /// application.
    /// </summary>
    public class SkipingObjectBrowserChildrenFactory : ObjectBrowserChildrenFactory, ISkipingObjectBrowserChildrenFactory
    {
        public SkipingObjectBrowserChildrenFactory(IObjectBrowserShellService browserService) : base(browserService)
        {
        }

        public override ObjectModel[] GetChildrenByParentType(IObjectNodeModel parent)
        {
            // This implementation is very specific and will not scale if we add more locations
            // at the same level, like linked windows.
            switch (parent.Type)
            {
                case "App":
                    // Takes only the first version of the app; an app with no version yields an
                    // empty array.
                    var versionParent = GetChildrenInternal(GetChildrenInternal, parent).FirstOrDefault();
                    return versionParent == null ? new ObjectModel[0]
                        : _browserService.GetObjects(versionParent.Source, versionParent.GetObjectModel());

                default:
                    return GetChildrenInternal(parent);
            }
        }

        public override IEnumerable<string> GetChildTypes(string parentType)
        {
            foreach (var childType in base.GetChildTypes(parentType))
            {
                // Since versions are skipped, the child types of a parent list Screen in place of
                // AppVersion.
                if (childType == "AppVersion")
                {
                    //for now screens are the only element that can bi stored inside an AppVersion
                    //this may be extended in the future
                    yield return "Screen";
                }
                else
                {
                    yield return childType;
                }
            }
        }
    }
}
