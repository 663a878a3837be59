// Stand-in for the Team Foundation client's connection, collection, workstation and project
// picker. A collection URI names the repository folder: a file URI is that folder, any other URI a
// folder under the client settings directory. There is no sign-in service here and no picker UI.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.TeamFoundation.Server;
using Microsoft.TeamFoundation.VersionControl.Client;
using Microsoft.TeamFoundation.VersionControl.Common;
using Microsoft.VisualStudio.Services.Common;

namespace Microsoft.TeamFoundation.Client
{
    public class TfsConnection
    {
        public static string ClientSettingsDirectory =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TeamFoundation");
    }

    public class TfsTeamProjectCollection : TfsConnection
    {
        private readonly Lazy<VersionControlServer> _versionControl;

        public TfsTeamProjectCollection(Uri uri, VssCredentials credentials = null)
        {
            Uri = uri;
            Credentials = credentials;
            _versionControl = new Lazy<VersionControlServer>(() => new VersionControlServer(this, RepositoryFolder(uri)));
        }

        public Uri Uri { get; }
        public VssCredentials Credentials { get; }

        /// <summary>A name that is no absolute URI is a repository folder path.</summary>
        public static Uri GetFullyQualifiedUriForName(string name) =>
            Uri.TryCreate(name, UriKind.Absolute, out var uri) ? uri : new Uri(Path.GetFullPath(name));

        /// <summary>Only checks that the repository is reachable: no sign-in service is rebuilt here.</summary>
        public void Authenticate() => GetService<VersionControlServer>().EnsureAvailable();

        public T GetService<T>() where T : class => typeof(T) == typeof(VersionControlServer) ? _versionControl.Value as T : null;

        private static string RepositoryFolder(Uri uri)
        {
            if (uri.IsFile) return uri.LocalPath;
            var folder = Path.Combine(ClientSettingsDirectory, "Collections", uri.Host, uri.AbsolutePath.Trim('/').Replace('/', '_'));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }

    public static class TfsTeamProjectCollectionFactory
    {
        private static readonly ConcurrentDictionary<string, TfsTeamProjectCollection> Collections =
            new ConcurrentDictionary<string, TfsTeamProjectCollection>(StringComparer.OrdinalIgnoreCase);

        public static TfsTeamProjectCollection GetTeamProjectCollection(Uri uri) => GetTeamProjectCollection(uri, null);

        /// <summary>One collection (and so one server) per URI in this process.</summary>
        public static TfsTeamProjectCollection GetTeamProjectCollection(Uri uri, VssCredentials credentials) =>
            Collections.GetOrAdd(uri.AbsoluteUri, _ => new TfsTeamProjectCollection(uri, credentials));
    }

    public enum TeamProjectPickerMode { NoProject, SingleProject, MultiProject }

    public class BaseDialog
    {
        public bool AlwaysShowHelpButton { get; set; }
        public bool HelpButton { get; set; }
    }

    /// <summary>Plain stand-in for the picker dialog: there is no UI host here, so it answers Cancel.</summary>
    public class TeamProjectPicker : IDisposable
    {
        private readonly BaseDialog m_internalDialog = new BaseDialog();

        public TeamProjectPicker(TeamProjectPickerMode mode, bool showMultiSelect) { Mode = mode; }

        public TeamProjectPickerMode Mode { get; }
        public string Text { get; set; }
        public string HelpTopic { get; set; }
        public TfsTeamProjectCollection SelectedTeamProjectCollection { get; private set; }
        public ProjectInfo[] SelectedProjects { get; private set; }

        public DialogResult ShowDialog() => DialogResult.Cancel;

        public void Dispose() { }
    }
}

namespace Microsoft.TeamFoundation.Server
{
    public class ProjectInfo
    {
        public ProjectInfo(string name, string uri) { Name = name; Uri = uri; }
        public string Name { get; }
        public string Uri { get; }
    }
}

namespace Microsoft.TeamFoundation.VersionControl.Client
{
    public class TeamProject
    {
        public TeamProject(Microsoft.TeamFoundation.Client.TfsTeamProjectCollection collection, string name)
        {
            TeamProjectCollection = collection;
            Name = name;
        }
        public Microsoft.TeamFoundation.Client.TfsTeamProjectCollection TeamProjectCollection { get; }
        public string Name { get; }
    }

    public class WorkspaceInfo
    {
        internal WorkspaceInfo(Workspace workspace)
        {
            Name = workspace.Name;
            OwnerName = workspace.OwnerName;
            ServerUri = workspace.VersionControlServer.TeamProjectCollection?.Uri;
            MappedPaths = workspace.Folders.Select(f => Path.GetFullPath(f.LocalItem)).ToArray();
        }

        public string Name { get; }
        public string OwnerName { get; }
        public WorkspaceLocation Location => WorkspaceLocation.Local;
        public string[] MappedPaths { get; }
        public Uri ServerUri { get; }
    }

    /// <summary>The workspaces this process knows on this machine.</summary>
    public class Workstation
    {
        private readonly List<WorkspaceInfo> _workspaces = new List<WorkspaceInfo>();

        public static Workstation Current { get; } = new Workstation();

        public WorkspaceInfo[] GetAllLocalWorkspaceInfo() { lock (_workspaces) return _workspaces.ToArray(); }

        public WorkspaceInfo GetLocalWorkspaceInfo(string path)
        {
            var full = Path.GetFullPath(path);
            lock (_workspaces)
                return _workspaces.LastOrDefault(w => w.MappedPaths.Any(m => string.Equals(full, m, StringComparison.OrdinalIgnoreCase)
                                                                            || full.StartsWith(m.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)));
        }

        internal void Add(WorkspaceInfo info) { lock (_workspaces) _workspaces.Add(info); }
    }
}
