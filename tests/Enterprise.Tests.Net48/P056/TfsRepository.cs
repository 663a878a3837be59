using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.VersionControl.Client;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.FileSystem;
using UiPath.Studio.Plugin.Tfs.Interfaces;
using UiPath.Studio.Plugin.Tfs.Session;
using UiPath.Studio.Plugin.Tfs.Wrappers;
using UiPath.Studio.Shared;

namespace Enterprise.Tests.P056
{
    /// <summary>A repository folder served by the TFS stand-in, a workspace mapping $/Proj to a local folder, and a session over it.</summary>
    internal sealed class TfsRepository : IDisposable, ITfsSourceControl
    {
        /// <summary>The files (changeset, name, content) are on the server already and got into the workspace.</summary>
        public TfsRepository(string serverRoot = null, params (int Changeset, string Name, string Content)[] files)
        {
            Root = Path.Combine(Path.GetTempPath(), "p056-" + Guid.NewGuid().ToString("N"));
            ServerRoot = serverRoot ?? Path.Combine(Root, "server");
            Directory.CreateDirectory(ServerRoot);
            foreach (var changeset in files.GroupBy(f => f.Changeset)) Record(changeset.Key, changeset.ToArray());
            Local = Path.Combine(Root, "local");
            Directory.CreateDirectory(Local);
            CollectionUri = new Uri(ServerRoot);
            Server = TfsTeamProjectCollectionFactory.GetTeamProjectCollection(CollectionUri).GetService<VersionControlServer>();
            Workspace = Server.CreateWorkspace(new CreateWorkspaceParameters("ws-" + Guid.NewGuid().ToString("N"))
            {
                Folders = new[] { new WorkingFolder("$/Proj", Local) }
            });
            Wrapped = new WorkspaceWrapper(Workspace);
            Session = new TfsSession(new VersionControlServerWrapper(Server), Wrapped, new ExtendedFileSystem(), new ProducerConsumerPair(), Local);
            if (files.Length > 0) Workspace.Get();
        }

        public string Root { get; }
        public string ServerRoot { get; }
        public string Local { get; }
        public Uri CollectionUri { get; }
        public VersionControlServer Server { get; }
        public Workspace Workspace { get; }
        public WorkspaceWrapper Wrapped { get; }
        public TfsSession Session { get; }

        public ITfsSession GetMainSession() => Session;

        /// <summary>Writes a changeset of the files into the server's repository folder, in the stand-in's record format.</summary>
        private void Record(int id, (int Changeset, string Name, string Content)[] files)
        {
            var lines = new List<string> { "ann", DateTime.Now.Ticks.ToString(), files.Length.ToString() };
            foreach (var file in files)
            {
                var content = Path.Combine(ServerRoot, id.ToString(), "Proj", file.Name);
                Directory.CreateDirectory(Path.GetDirectoryName(content));
                File.WriteAllText(content, file.Content);
                lines.Add($"{(int)(id == 1 ? ChangeType.Add | ChangeType.Edit : ChangeType.Edit)}|{(int)ItemType.File}|$/Proj/{file.Name}");
            }
            lines.Add("changeset " + id);
            File.WriteAllText(Path.Combine(ServerRoot, id + ".changeset"), string.Join("\n", lines));
        }

        public void Dispose()
        {
            Session.Dispose();
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }

        private sealed class ExtendedFileSystem : FileSystem, IExtendedFileSystem
        {
            public event System.EventHandler<UiPath.Studio.Contracts.Desktop.BeginAccessEventArgs> OnBeginAccess;
            public event System.EventHandler<System.IO.Abstractions.FileSystemInfoBase> OnEndAccess;
            public System.Threading.Tasks.Task<UiPath.Studio.Contracts.Desktop.IBeginAccessResult> BeginAccessAsync(UiPath.Studio.Contracts.Desktop.IBeginAccessArgs args) => System.Threading.Tasks.Task.FromResult<UiPath.Studio.Contracts.Desktop.IBeginAccessResult>(new UiPath.Studio.Contracts.Desktop.BeginAccessResult { AccessMode = args.DesiredAccess });
            public bool CanHandle(System.IO.Abstractions.FileSystemInfoBase path) => true;
            public System.Threading.Tasks.Task<bool> CanHandleAsync(System.IO.Abstractions.FileSystemInfoBase path) => System.Threading.Tasks.Task.FromResult(true);
            public void Delete(System.IO.Abstractions.FileSystemInfoBase item) => throw new System.NotSupportedException();
            public System.Threading.Tasks.Task DeleteAsync(System.IO.Abstractions.FileSystemInfoBase item) => throw new System.NotSupportedException();
            public System.Threading.Tasks.Task EndAccessAsync(UiPath.Studio.Contracts.Desktop.IEndAccessArgs args) => System.Threading.Tasks.Task.CompletedTask;
            public System.Collections.Generic.IEnumerable<UiPath.Studio.Contracts.Desktop.IIsEditingAllowedResult> IsEditingAllowed(System.IO.Abstractions.FileSystemInfoBase path) => new UiPath.Studio.Contracts.Desktop.IIsEditingAllowedResult[0];
            public void Move(System.IO.Abstractions.FileSystemInfoBase from, System.IO.Abstractions.FileSystemInfoBase to) => throw new System.NotSupportedException();
            public System.Threading.Tasks.Task MoveAsync(System.IO.Abstractions.FileSystemInfoBase from, System.IO.Abstractions.FileSystemInfoBase to) => throw new System.NotSupportedException();
            public void SendToTrash(System.IO.Abstractions.FileSystemInfoBase fileInfo) => throw new System.NotSupportedException();
            private readonly ServiceRepository _services = new ServiceRepository();

            public IEnumerable<T> EnumerateRegisteredServices<T>() where T : class => _services.EnumerateRegisteredServices<T>();

            public void RegisterService<T>(T service, ServicePriority priority = ServicePriority.Default) where T : class =>
                _services.RegisterService(service, priority);

            public void UnregisterService<T>(T service) where T : class => _services.UnregisterService(service);
        }
    }
}
