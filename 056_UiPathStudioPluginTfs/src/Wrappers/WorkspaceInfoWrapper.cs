/*
 * Exposes a cached local workspace entry's location, mapped local paths and server URI through the
 * plugin interface, reading each value from the wrapped entry on every access.
 */
using Microsoft.TeamFoundation.VersionControl.Client;
using Microsoft.TeamFoundation.VersionControl.Common;
using UiPath.Studio.Plugin.Tfs.Interfaces;
using System;

namespace UiPath.Studio.Plugin.Tfs.Wrappers
{
    public class WorkspaceInfoWrapper : IWorkspaceInfo
    {
        private readonly WorkspaceInfo info;

        public WorkspaceInfoWrapper(WorkspaceInfo info)
        {
            this.info = info;
        }

        public WorkspaceLocation Location => info.Location;

        public string[] MappedPaths => info.MappedPaths;

        public Uri ServerUri => info.ServerUri;
    }
}
