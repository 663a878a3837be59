using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Models;
using UiPath.Service.Core.Orchestrator;
using UiPath.Service.Impl;
using UiPath.Service.Orchestrator.Core;
using UiPath.Service.Orchestrator.Models;
using UiPath.Service.Utils;
using Xunit;

namespace Enterprise.Tests.P332
{
    public class ServiceHelpersTests
    {
        private sealed class Client : IOrchestratorClient
        {
            public IOrchestratorSettings Settings => null;
            public OrchestratorFeatures Features => null;
            public Task ConnectAsync(CancellationToken ct) => throw new NotSupportedException();
            public Task DisconnectAsync(CancellationToken ct) => throw new NotSupportedException();
            public Task<bool> HeartbeatAsync(CancellationToken ct) => throw new NotSupportedException();
            public Task SubmitLogsWithMachineToken(IEnumerable<string> logs, CancellationToken ct) => throw new NotSupportedException();
            public Task SubmitLogsWithRobotKey(IEnumerable<string> logs, Guid robotKey, CancellationToken ct) => throw new NotSupportedException();
            public Task UploadScreenshotsAsync(Stream zip, string robotIdentifier, Guid jobId, CancellationToken ct = default) => Task.CompletedTask;
            public Task<IReadOnlyCollection<UiPath.Models.PublishedProcess>> GetProcessesAsync(CancellationToken ct = default) => throw new NotSupportedException();
            public Task<string> GetAccessTokenAsync(string scope, CancellationToken ct = default) => throw new NotSupportedException();
            public int Calls;
            public bool Fail;
            public Guid AskedFor;

            public async Task<string> GetUserAuthenticationTokenAsync(Guid robotKey, CancellationToken ct = default)
            {
                await Task.Yield();
                AskedFor = robotKey;
                Calls++;
                if (Fail) throw new InvalidOperationException("server down");
                return "token" + Calls;
            }
        }

        [Fact]
        public async Task TokenProvider_CachesTheRobotToken_UntilRefreshedOrFailed()
        {
            var client = new Client();
            var robotKey = Guid.NewGuid();
            var provider = new PufuTokenProvider(client, new RobotDetails { RobotKey = robotKey });

            Assert.Equal("token1", await provider.GetAccessToken("scope-a"));
            Assert.Equal("token1", await provider.GetAccessToken("scope-b"));
            Assert.Equal(robotKey, client.AskedFor);
            Assert.Equal("token2", await provider.GetAccessToken("scope-a", refresh: true));

            client.Fail = true;
            await Assert.ThrowsAsync<InvalidOperationException>(() => provider.GetAccessToken("scope-a", refresh: true));
            client.Fail = false;
            Assert.Equal("token4", await provider.GetAccessToken("scope-a"));
        }

        [Fact]
        public async Task UnattendedStartHelper_StartsTheExecutorAsTheCurrentUser()
        {
            var helper = new UnattendedUserModeStartHelper();
            Assert.Equal(UserIdentity.Current, helper.Identity);

            using var process = await helper.Start("dotnet", "--version", CancellationToken.None);
            Assert.True(process.WaitForExit(30_000));
            Assert.Equal(0, process.ExitCode);

            await Assert.ThrowsAnyAsync<Exception>(() => helper.Start("/no/such/executor", "", CancellationToken.None));
        }

        [Fact]
        public void FileUtils_SaveProtectedFiles_CreateAndDeleteFolders()
        {
            var root = Path.Combine(Path.GetTempPath(), "p332-" + Guid.NewGuid());
            try
            {
                var file = Path.Combine(root, "secret", "settings.json");
                FileUtils.SaveProtected(file, "{\"key\":1}");
                Assert.Equal("{\"key\":1}", File.ReadAllText(file));
                if (!OperatingSystem.IsWindows())
                {
                    Assert.Equal(UnixFileMode.UserRead | UnixFileMode.UserWrite, File.GetUnixFileMode(file));
                }

                var folder = Path.Combine(root, "made");
                FileUtils.SafeCreateDirectory(folder);
                Assert.True(Directory.Exists(folder));
                FileUtils.SafeCreateDirectory("relative/folder");
                Assert.False(Directory.Exists("relative"));

                FileUtils.DeleteDirectoryTree(root);
                Assert.False(Directory.Exists(root));
            }
            finally
            {
                if (Directory.Exists(root)) Directory.Delete(root, true);
            }
        }
    }
}
