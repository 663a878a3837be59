using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Storage.Client;
using UiPath.Storage.Copy;
using UiPath.Storage.Copy.Abstractions;
using Xunit;

namespace Enterprise.Tests.P261
{
    public class StorageCopyManagerTests
    {
        private sealed class Source : IDownloader
        {
            public bool CanDownloadFromUri { get; init; }
            public string[] Names { get; init; }
            public bool FailListing { get; init; }
            public bool Initialized { get; private set; }

            public Task InitializeAsync(CancellationToken ct = default)
            {
                Initialized = true;
                return Task.CompletedTask;
            }

            public async IAsyncEnumerable<TransferData<Uri>> GetUrisAsync([EnumeratorCancellation] CancellationToken ct = default)
            {
                foreach (var name in Names)
                {
                    await Task.Yield();
                    yield return new TransferData<Uri> { Data = new Uri("http://127.0.0.1/src/" + name), Location = new StorageLocation { Key = name } };
                }
            }

            public async IAsyncEnumerable<TransferData<Stream>> GetStreamsAsync([EnumeratorCancellation] CancellationToken ct = default)
            {
                foreach (var name in Names)
                {
                    await Task.Yield();
                    yield return new TransferData<Stream> { Data = new MemoryStream(Encoding.UTF8.GetBytes("content of " + name)), Location = new StorageLocation { Key = name } };
                }

                if (FailListing)
                {
                    throw new IOException("listing broke");
                }
            }
        }

        private sealed class Target : IUploader
        {
            public bool CanUploadFromUri { get; init; }
            public string Failing { get; init; }
            public ConcurrentDictionary<string, string> Stored { get; } = new();

            public Task InitializeAsync(CancellationToken ct = default) => Task.CompletedTask;

            public Task UploadFromUriAsync(TransferData<Uri> uriTransfer, CancellationToken ct = default)
            {
                Check(uriTransfer.Location);
                Stored[uriTransfer.Location.ToPath('/')] = uriTransfer.Data.ToString();
                return Task.CompletedTask;
            }

            public async Task UploadFromStreamAsync(TransferData<Stream> stream, CancellationToken ct = default)
            {
                Check(stream.Location);
                using var reader = new StreamReader(stream.Data, leaveOpen: true);
                Stored[stream.Location.ToPath('/')] = await reader.ReadToEndAsync(ct);
            }

            private void Check(StorageLocation location)
            {
                if (Failing != null && location.ToPath('/').EndsWith(Failing))
                {
                    throw new InvalidOperationException("quota exceeded");
                }
            }
        }

        private static StorageCopyOptions Options(bool breakOnError = false)
        {
            var options = StorageCopyOptions.Default;
            options.MaxProducerCapacity = 2;
            options.NoOfUploaders = 3;
            options.BreakOnError = breakOnError;
            return options;
        }

        [Fact]
        public async Task Streams_are_copied_when_either_side_cannot_use_links()
        {
            var names = Enumerable.Range(1, 10).Select(i => $"f{i}.txt").ToArray();
            var source = new Source { Names = names, CanDownloadFromUri = true };
            var target = new Target { CanUploadFromUri = false };

            var result = await new StorageCopyManager(source, target, Options()).CopyStorageAsync();

            Assert.True(source.Initialized);
            Assert.Empty(result.FailedBlobs);
            Assert.Equal(10, target.Stored.Count);
            Assert.Equal("content of f7.txt", target.Stored.Single(p => p.Key.EndsWith("f7.txt")).Value);
        }

        [Fact]
        public async Task Links_are_copied_when_both_sides_support_them()
        {
            var source = new Source { Names = new[] { "a.bin", "b.bin" }, CanDownloadFromUri = true };
            var target = new Target { CanUploadFromUri = true };

            await new StorageCopyManager(source, target, Options()).CopyStorageAsync();

            Assert.Equal("http://127.0.0.1/src/b.bin", target.Stored.Single(p => p.Key.EndsWith("b.bin")).Value);
        }

        [Fact]
        public async Task A_failed_upload_is_reported_and_the_rest_are_copied()
        {
            var source = new Source { Names = new[] { "a.txt", "b.txt", "c.txt" } };
            var target = new Target { Failing = "b.txt" };

            var result = await new StorageCopyManager(source, target, Options()).CopyStorageAsync();

            var failed = Assert.Single(result.FailedBlobs);
            Assert.EndsWith("b.txt", failed.BlobName);
            Assert.Equal("quota exceeded", failed.Error);
            Assert.Equal(2, target.Stored.Count);
        }

        [Fact]
        public async Task Break_on_error_stops_the_copy_with_the_upload_failure()
        {
            var source = new Source { Names = new[] { "a.txt", "b.txt", "c.txt" } };
            var target = new Target { Failing = "a.txt" };

            var error = await Assert.ThrowsAsync<StorageCopyException>(() => new StorageCopyManager(source, target, Options(breakOnError: true)).CopyStorageAsync());

            Assert.Equal("Exception while uploading files: quota exceeded", error.Message);
        }

        [Fact]
        public async Task A_listing_failure_fails_the_copy()
        {
            var source = new Source { Names = new[] { "a.txt" }, FailListing = true };

            var error = await Assert.ThrowsAsync<StorageCopyException>(() => new StorageCopyManager(source, new Target(), Options()).CopyStorageAsync());

            Assert.Contains("listing broke", error.Message);
        }
    }
}
