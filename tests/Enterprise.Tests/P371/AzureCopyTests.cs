using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Enterprise.Tests.P036;
using Enterprise.Tests.P110;
using UiPath.Storage.Azure;
using UiPath.Storage.Client;
using UiPath.Storage.Copy;
using UiPath.Storage.Copy.Abstractions;
using UiPath.Storage.Copy.Azure;
using Xunit;

namespace Enterprise.Tests.P371;

public class AzureCopyTests
{
    private static async Task<(LoopbackHttpServer Server, FakeBlobServer Blobs, AzureStorageClient Client)> StartAsync()
    {
        var blobs = new FakeBlobServer();
        var server = await LoopbackHttpServer.StartAsync(blobs.HandleAsync);
        var client = new AzureStorageClient(blobs.ConnectionString(server.Url));
        await client.CreateBucketAsync(new StorageBucket("src"));
        await client.CreateBucketAsync(new StorageBucket("dst"));
        foreach (var key in new[] { "tenant/a/1.txt", "tenant/a/b/2.txt", "tenant/3.txt", "other/4.txt" })
        {
            var levels = key.Split('/');
            await client.WriteObjectAsync(new StorageLocation { Bucket = new StorageBucket("src"), ContentPrefix = new StorageContentPrefix(levels[..^1]), Key = levels[^1] }, new MemoryStream(Encoding.UTF8.GetBytes(key)));
        }
        // Already copied earlier: it is left as it is.
        await client.WriteObjectAsync(new StorageLocation { Bucket = new StorageBucket("dst"), ContentPrefix = new StorageContentPrefix("backup"), Key = "3.txt" }, new MemoryStream(Encoding.UTF8.GetBytes("kept")));
        return (server, blobs, client);
    }

    private static StorageLocation Folder(string bucket, params string[] prefix)
        => new StorageLocation { Bucket = new StorageBucket(bucket), ContentPrefix = new StorageContentPrefix(prefix) };

    private static string Text(FakeBlobServer blobs, string container, string name)
        => Encoding.UTF8.GetString(blobs.Containers[container][name].Data);

    [Fact]
    public async Task Copy_manager_copies_a_folder_server_side_under_the_destination_prefix()
    {
        var (server, blobs, client) = await StartAsync();
        await using var _ = server;
        var options = StorageCopyOptions.Default;
        var manager = new StorageCopyManager(new AzureDownloader(client, Folder("src", "tenant"), options), new AzureUploader(client, Folder("dst", "backup"), options), options);

        var result = await manager.CopyStorageAsync();

        Assert.Empty(result.FailedBlobs);
        Assert.Equal(new[] { "backup/3.txt", "backup/a/1.txt", "backup/a/b/2.txt" }, blobs.Containers["dst"].Keys);
        Assert.Equal("tenant/a/b/2.txt", Text(blobs, "dst", "backup/a/b/2.txt"));
        Assert.Equal("kept", Text(blobs, "dst", "backup/3.txt"));
        Assert.True(blobs.Containers["dst"]["backup/a/1.txt"].Copied);
    }

    [Fact]
    public async Task Copy_from_shared_access_addresses_reports_each_failed_blob()
    {
        var (server, blobs, _) = await StartAsync();
        await using var __ = server;
        blobs.FailCopiesFrom = "1.txt";
        var options = StorageCopyOptions.Default;
        var source = new Uri($"{server.Url}/{FakeBlobServer.Account}/src");
        var destination = new Uri($"{server.Url}/{FakeBlobServer.Account}/dst");
        var manager = new StorageCopyManager(new AzureDownloader(source, Folder("src", "tenant"), options), new AzureUploader(destination, Folder("dst", "backup"), options), options);

        var result = await manager.CopyStorageAsync();

        Assert.Equal("a/1.txt", Assert.Single(result.FailedBlobs).BlobName);
        Assert.Equal(new[] { "backup/3.txt", "backup/a/b/2.txt" }, blobs.Containers["dst"].Keys);
    }

    [Fact]
    public async Task Streams_are_read_from_the_source_and_written_when_missing()
    {
        var (server, blobs, client) = await StartAsync();
        await using var _ = server;
        var options = StorageCopyOptions.Default;
        var downloader = new AzureDownloader(client, Folder("src", "tenant"), options);
        var uploader = new AzureUploader(client, Folder("dst", "backup"), options);

        await Assert.ThrowsAsync<Exception>(() => uploader.UploadFromStreamAsync(new TransferData<Stream>(), default));
        await downloader.InitializeAsync();
        await uploader.InitializeAsync();
        var relative = new System.Collections.Generic.List<string>();
        await foreach (var item in downloader.GetStreamsAsync(default))
        {
            relative.Add(item.Location.ToPath('/'));
            using var stream = item.Data;
            await uploader.UploadFromStreamAsync(item, default);
        }

        Assert.Equal(new[] { "3.txt", "a/1.txt", "a/b/2.txt" }, relative.OrderBy(p => p, StringComparer.Ordinal));
        Assert.Equal("tenant/a/1.txt", Text(blobs, "dst", "backup/a/1.txt"));
        Assert.False(blobs.Containers["dst"]["backup/a/1.txt"].Copied);
        Assert.Equal("kept", Text(blobs, "dst", "backup/3.txt"));
    }
}
