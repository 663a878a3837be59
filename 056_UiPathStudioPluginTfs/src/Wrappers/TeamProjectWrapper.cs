/*
 * Exposes a team project's name and the URI of its collection through the plugin interface. A null
 * project is rejected when the wrapper is built, so both properties read it directly.
 */
using System;
using Microsoft.TeamFoundation.VersionControl.Client;
using UiPath.Studio.Plugin.Tfs.Interfaces;

namespace UiPath.Studio.Plugin.Tfs.Wrappers
{
    public class TeamProjectWrapper : ITeamProject
    {
        private readonly TeamProject _project;

        public TeamProjectWrapper(TeamProject project)
        {
            _project = project ?? throw new ArgumentNullException(nameof(project));
        }

        public Uri CollectionUri => _project.TeamProjectCollection.Uri;

        public string Name => _project.Name;
    }
}
