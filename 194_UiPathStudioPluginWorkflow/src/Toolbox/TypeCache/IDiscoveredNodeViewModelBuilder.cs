/*
 * Builds a discovered node view model from a set of installed package ids, updates it for a search
 * string, clears its cache and raises NodeUpdated.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Toolbox.TypeCache
{
    internal interface IDiscoveredNodeViewModelBuilder
    {
        event EventHandler<EventArgs> NodeUpdated;

        DiscoveredNodeViewModel Setup(HashSet<string> installedPackagesIds);

        void Update(string searchString);

        void ClearCache();
    }
}
