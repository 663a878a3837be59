/*
 * Holds one collection connection, obtained from the library factory for a URI and credentials,
 * and exposes only authentication through the plugin's interface.
 */
using System;
using Microsoft.TeamFoundation.Client;
using UiPath.Studio.Plugin.Tfs.Interfaces;
using Microsoft.VisualStudio.Services.Common;

namespace UiPath.Studio.Plugin.Tfs.Wrappers
{
    public class TeamProjectCollectionWrapper : ITeamProjectCollection
    {
        private readonly TfsTeamProjectCollection _collection;
        public TeamProjectCollectionWrapper(Uri uri, VssCredentials credentials)
        {
            _collection = TfsTeamProjectCollectionFactory.GetTeamProjectCollection(uri, credentials);
        }

        public void Authenticate()
        {
            // Authenticates using the credentials given to the constructor.
            _collection.Authenticate();
        }
    }
}
