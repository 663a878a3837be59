/*
 * Returns the names of the given dependencies that the object browser info service reports as
 * client dependencies.
 */
using System.Linq;
using UiPath.Studio.ObjectBrowser.Services.Interfaces;
using System.Threading.Tasks;
using System.Collections.Generic;
using System;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.ObjectBrowser.RemoveUnused
{
    public static class ObjectBrowserRemoveUnusedUtils
    {
        public static async Task<IReadOnlyCollection<string>> GetUsedByObjectBrowser(IObjectBrowserInfoService infoService, IReadOnlyCollection<IDependency> dependencies)
        {
            // Without a service, no dependency counts as used.
            if (infoService == null)
                return Array.Empty<string>();

            var clientDependencies = infoService.GetClientDependencies(dependencies);
            // Names are matched exactly, and the input order and duplicates are kept; for example,
            // dependencies A, B, C with client dependency B yield ["B"].
            return dependencies.Where(d => clientDependencies.Any(m => m.Name == d.Name)).Select(d => d.Name).ToList();
        }
    }
}
