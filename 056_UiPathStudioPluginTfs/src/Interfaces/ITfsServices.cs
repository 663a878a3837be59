using System;
using System.IO.Abstractions;
using System.Security;
using Microsoft.TeamFoundation.VersionControl.Common;
using Microsoft.VisualStudio.Services.Common;

namespace UiPath.Studio.Plugin.Tfs.Interfaces
{
    public interface ITeamProjectCollection
    {
        void Authenticate();
    }

    public interface ITeamProject
    {
        Uri CollectionUri { get; }

        string Name { get; }
    }

    public interface ITfsEnvironment
    {
        string ClientSettingsDirectory { get; }
    }

    public interface IWorkspaceInfo
    {
        WorkspaceLocation Location { get; }

        string[] MappedPaths { get; }

        Uri ServerUri { get; }
    }

    public interface ITfsCredentialsService
    {
        VssCredentials CreateCredentials(string collectionUri, string userName, SecureString password, LoginType credentialsType);

        void StoreCredentials(Uri uri, string userName, SecureString password, LoginType type, bool nonInteractive);
    }

    public interface ITfsDeleteOperation
    {
        bool Delete(IWorkspace workspace, string path);
    }

    /// <summary>
    /// How the user signs in to the server.
    /// </summary>
    public enum LoginType
    {
        NTLM,
        PAT,
        OtherCredentials
    }
}
