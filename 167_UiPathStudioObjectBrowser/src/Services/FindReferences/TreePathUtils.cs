/*
 * Turns a node's chain of ancestors into a tree path string.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.DataBaseServer.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.FindReferences;

namespace UiPath.Studio.ObjectBrowser.Services.FindReferences
{
    static class TreePathUtils
    {
        /// <summary>
        /// Walks from the node up through Parent until null, collecting names from leaf to root,
        /// then reverses them; for Leaf under Mid under Root, BuildTreePath receives [Root, Mid,
        /// Leaf], including the node's own name.
        /// </summary>
        public static string GetModelTreePath(this INodeModel objectModel)
        {
            var names = new List<string>();
            for (var model = objectModel; model != null; model = model.Parent)
            {
                names.Add(model.Name);
            }
            names.Reverse();
            return PathUtils.BuildTreePath(names);
        }
    }
}
