using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using Microsoft.TeamFoundation;
using Microsoft.TeamFoundation.VersionControl.Client;
using Microsoft.TeamFoundation.VersionControl.Common;
using Microsoft.VisualStudio.Services.Common;
using UiPath.Studio.Plugin.Tfs;
using UiPath.Studio.Plugin.Tfs.Interfaces;
using UiPath.Studio.Plugin.Tfs.Services;
using UiPath.Studio.Plugin.Tfs.Services.FileSystem;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Contracts.Models;
using Xunit;

namespace Enterprise.Tests.P056
{
    public class TfsServicesTests
    {
        [Fact]
        public async Task An_item_is_exported_at_a_changeset_at_the_workspace_version_or_not_at_all()
        {
            using (var repo = new TfsRepository(null, (1, "Main.xaml", "one"), (2, "Main.xaml", "two")))
            {
                var file = Path.Combine(repo.Local, "Main.xaml");
                var service = new ExportItemService(repo);
                var target = Path.Combine(repo.Root, "export.xaml");

                Assert.True(await service.Export(file, target, Revision.FromString("1")));
                Assert.Equal("one", File.ReadAllText(target));
                Assert.True(await service.Export(file, target, Revision.Head));
                Assert.Equal("two", File.ReadAllText(target));
                Assert.False(await service.Export(file, target, Revision.FromString("9")));
                Assert.False(await service.Export(file, target, Revision.Local));
            }
        }

        [Fact]
        public void Deleting_a_versioned_item_pends_a_delete_and_removes_it_from_disk()
        {
            using (var repo = new TfsRepository(null, (1, "Main.xaml", "one")))
            {
                var file = Path.Combine(repo.Local, "Main.xaml");

                Assert.True(new TfsDeleteOperation(new FileSystem()).Delete(repo.Wrapped, file));

                Assert.False(File.Exists(file));
                Assert.True(Assert.Single(repo.Workspace.GetPendingChanges()).IsDelete);
            }
        }

        [Fact]
        public void The_initializer_finds_local_workspaces_and_reaches_collections()
        {
            using (var repo = new TfsRepository())
            {
                var initializer = new TfsInitializer();

                var info = initializer.GetLocalWorkspaceInfo(Path.Combine(repo.Local, "Main.xaml"));
                Assert.Equal(repo.CollectionUri, info.ServerUri);
                Assert.Contains(initializer.GetAllLocalWorkspaceInfo(), w => w.MappedPaths.Contains(repo.Local));
                Assert.NotNull(initializer.GetVersionControlServer(repo.CollectionUri));
                initializer.GetCollection(repo.ServerRoot, null).Authenticate();
                Assert.Throws<TeamFoundationServiceUnavailableException>(
                    () => initializer.GetCollection(Path.Combine(repo.Root, "missing"), null).Authenticate());
            }
        }

        [Fact]
        public void Credentials_follow_the_login_type_and_stored_ones_are_loaded_back()
        {
            var service = new TfsCredentialsService(new TfsInitializer());
            var password = new SecureString();
            var uri = "file:///tfs-" + Guid.NewGuid().ToString("N");

            var ntlm = service.CreateCredentials(uri, @"CORP\ana", password, LoginType.NTLM);
            Assert.Equal("CORP", ntlm.Windows.Credential.Domain);
            Assert.Equal("ana", ntlm.Windows.Credential.UserName);
            Assert.Null(ntlm.Federated);
            Assert.Equal("ana", service.CreateCredentials(uri, "ana", password, LoginType.PAT).Federated.Credential.UserName);

            Assert.Null(service.LoadCachedCredentials(uri, true, CredentialPromptType.DoNotPrompt));
            service.StoreCredentials(new Uri(uri), "bob", password, LoginType.PAT, false);
            Assert.Equal("bob", service.LoadCachedCredentials(uri, true, CredentialPromptType.DoNotPrompt).Federated.Credential.UserName);
        }

        [Theory]
        [InlineData(LoginType.PAT, CachedCredentialsType.Federated)]
        [InlineData(LoginType.OtherCredentials, CachedCredentialsType.Federated)]
        [InlineData(LoginType.NTLM, CachedCredentialsType.Windows)]
        public void Login_types_map_to_cached_credential_types(LoginType login, CachedCredentialsType expected)
        {
            Assert.Equal(expected, login.ToTfsCredentialsType());
        }

        [Theory]
        [InlineData("", "/")]
        [InlineData("/a/b/", "/a/b")]
        [InlineData("$/Demo/a", "/a")]
        [InlineData("$/Other/a", null)]
        [InlineData("a:b", null)]
        public void Project_subfolders_are_filtered_or_rejected(string path, string expected)
        {
            var result = new TfsProjectSubfolderValidator("Demo").Validate(path);

            Assert.Equal(expected, result.FilteredPath);
            Assert.Equal(expected == null, result.Error != null);
        }

        [Fact]
        public void Server_paths_are_built_from_the_project_and_its_subfolder()
        {
            Assert.Equal("$/Demo/a/b", TfsPathUtils.BuildServerPath("Demo", "/a/b/"));
            Assert.Equal("$/Demo", TfsPathUtils.BuildServerPath("Demo", "/"));
        }

        [Theory]
        [InlineData(ChangeType.Rename | ChangeType.Edit, Status.Added)]
        [InlineData(ChangeType.Add | ChangeType.Edit, Status.Added)]
        [InlineData(ChangeType.Delete | ChangeType.SourceRename, Status.Added)]
        [InlineData(ChangeType.Delete, Status.Deleted)]
        [InlineData(ChangeType.Edit, Status.Modified)]
        [InlineData(ChangeType.None, Status.None)]
        [InlineData(ChangeType.Lock, Status.Normal)]
        public void Change_kinds_map_to_history_statuses(ChangeType kind, Status expected)
        {
            Assert.Equal(expected, UiPath.Studio.Plugin.Tfs.Extensions.ChangeKindExtensions.ToContractsChange(kind));
        }
    }
}
