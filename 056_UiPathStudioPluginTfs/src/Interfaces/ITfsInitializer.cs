using System;
using Microsoft.TeamFoundation.Server;
using Microsoft.VisualStudio.Services.Common;

namespace UiPath.Studio.Plugin.Tfs.Interfaces
{
    public interface ITfsInitializer
    {
        ITeamProjectCollection GetCollection(string uri, VssCredentials credentials);

        Uri GetFullyQualifiedUriForName(string name);

        IWorkspaceInfo[] GetAllLocalWorkspaceInfo();

        IWorkspaceInfo GetLocalWorkspaceInfo(string projectPath);

        IVersionControlServer GetVersionControlServer(Uri teamProjectUri);

        void NavigateToCollectionUri(Uri collectionUri);

        Uri SelectCollection();

        (IVersionControlServer versionControl, ProjectInfo project) SelectProject();
    }
}
