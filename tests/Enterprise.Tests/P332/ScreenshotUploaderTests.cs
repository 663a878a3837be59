using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Service.Core;
using UiPath.Service.Impl;
using UiPath.Service.Orchestrator;
using UiPath.Service.Orchestrator.Core;
using UiPath.Service.Orchestrator.Interfaces;
using Xunit;

namespace Enterprise.Tests.P332
{
    public class ScreenshotUploaderTests
    {
        private sealed class Robot : IRobot
        {
            public string Identifier() => "robot-1";
        }

        private sealed class Client : IOrchestratorClient
        {
            public List<(string Robot, Guid Job, string[] Entries)> Uploads { get; } = new();
            public IOrchestratorSettings Settings => null;
            public OrchestratorFeatures Features => null;
            public Task ConnectAsync(CancellationToken ct) => throw new NotSupportedException();
            public Task DisconnectAsync(CancellationToken ct) => throw new NotSupportedException();
            public Task<bool> HeartbeatAsync(CancellationToken ct) => throw new NotSupportedException();
            public Task SubmitLogsWithMachineToken(IEnumerable<string> logs, CancellationToken ct) => throw new NotSupportedException();
            public Task SubmitLogsWithRobotKey(IEnumerable<string> logs, Guid robotKey, CancellationToken ct) => throw new NotSupportedException();
            public Task<string> GetUserAuthenticationTokenAsync(Guid robotKey, CancellationToken ct = default) => Task.FromResult("");
            public Task<IReadOnlyCollection<UiPath.Models.PublishedProcess>> GetProcessesAsync(CancellationToken ct = default) => throw new NotSupportedException();
            public Task<string> GetAccessTokenAsync(string scope, CancellationToken ct = default) => throw new NotSupportedException();

            public Task UploadScreenshotsAsync(Stream zip, string robotIdentifier, Guid jobId, CancellationToken ct = default)
            {
                using var archive = new ZipArchive(zip, ZipArchiveMode.Read, leaveOpen: true);
                Uploads.Add((robotIdentifier, jobId, archive.Entries.Select(e => e.Name).OrderBy(n => n).ToArray()));
                return Task.CompletedTask;
            }
        }

        private static string MakeFolder(params int[] sizes)
        {
            var folder = Path.Combine(Path.GetTempPath(), "p332-shots-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            for (var i = 0; i < sizes.Length; i++)
            {
                var path = Path.Combine(folder, $"shot{i}.png");
                File.WriteAllBytes(path, new byte[sizes[i]]);
                File.SetCreationTimeUtc(path, DateTime.UtcNow.AddSeconds(i));
            }
            return folder;
        }

        [Fact]
        public async Task Upload_ZipsTheJobsScreenshots_SkipsRepeats_AndRemovesTheFolder()
        {
            var state = new OrchestratorState();
            var client = new Client();
            state.SetPending();
            Assert.False(state.IsConnected());
            state.SetConnected(client);
            Assert.True(state.IsConnected());

            var jobId = Guid.NewGuid();
            // Newest first: shot2 (20 bytes), then shot1 of the same size is a repeat, then shot0.
            var folder = MakeFolder(10, 20, 20);
            await new ScreenshotUploader(state).UploadFolder(folder, jobId, new Robot());

            var upload = Assert.Single(client.Uploads);
            Assert.Equal("robot-1", upload.Robot);
            Assert.Equal(jobId, upload.Job);
            Assert.Equal(new[] { "shot0.png", "shot2.png" }, upload.Entries);
            Assert.False(Directory.Exists(folder));
        }

        [Fact]
        public async Task Upload_WhileDisconnected_SendsNothing_ButStillRemovesTheFolder()
        {
            var state = new OrchestratorState();
            var client = new Client();
            state.SetConnected(client);
            state.MarkFailure(new InvalidOperationException("refused"));
            state.SetDisconnected(deviceUnknown: true);
            Assert.Equal(ConnectionState.NotConnected, state.State);
            Assert.True(state.DeviceUnknown);
            Assert.Null(state.Client);

            var folder = MakeFolder(10);
            await new ScreenshotUploader(state).UploadFolder(folder, Guid.NewGuid(), new Robot());

            Assert.Empty(client.Uploads);
            Assert.False(Directory.Exists(folder));
        }
    }
}
