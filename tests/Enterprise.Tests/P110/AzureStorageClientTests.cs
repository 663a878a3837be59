using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Azure;
using Azure.Storage.Blobs;
using Enterprise.Tests.P036;
using UiPath.Storage.Azure;
using UiPath.Storage.Client;
using UiPath.Storage.Client.Query;
using Xunit;

namespace Enterprise.Tests.P110;

public class AzureStorageClientTests
{
    private static async Task<(LoopbackHttpServer Server, FakeBlobServer Blobs)> StartAsync()
    {
        var blobs = new FakeBlobServer();
        return (await LoopbackHttpServer.StartAsync(blobs.HandleAsync), blobs);
    }

    private static StorageLocation At(string bucket, string key, params string[] prefix)
        => new StorageLocation { Bucket = new StorageBucket(bucket), ContentPrefix = new StorageContentPrefix(prefix), Key = key };

    private static Stream Text(string s) => new MemoryStream(Encoding.UTF8.GetBytes(s));

    private static async Task<string> ReadTextAsync(IStorageClient client, StorageLocation location)
    {
        var buffer = new MemoryStream();
        await client.ReadObjectAsync(location, buffer);
        return Encoding.UTF8.GetString(buffer.ToArray());
    }

    [Fact]
    public void Options_take_one_credential_mode_and_strip_the_client_only_keys()
    {
        var keyed = AzureStorageClientOptions.Parse("AccountName=acc;AccountKey=a2V5;EndpointSuffix=blob.core.windows.net;UseSecondary=true;ServiceVersion=2020-02-10;Retry.MaxRetries=1;IsHnsEnabled=true");
        var managed = AzureStorageClientOptions.Parse("AccountName=acc;UseManagedIdentity=true;UseWorkloadIdentity=true;ClientId=id1;EndpointSuffix=core.windows.net");
        var workload = AzureStorageClientOptions.Parse("AccountName=acc;UseWorkloadIdentity=true;ClientId=id1;EndpointSuffix=core.windows.net;BlobSecondaryEndpoint=https://other.example");

        Assert.Equal(new Uri("https://acc.blob.core.windows.net"), keyed.Uri);
        Assert.Equal(new Uri("https://acc-secondary.blob.core.windows.net"), keyed.SecondaryUri);
        Assert.Equal(BlobClientOptions.ServiceVersion.V2020_02_10, keyed.ServiceVersion);
        Assert.Equal((1, true, "a2V5"), (keyed.RetryMaxRetries, keyed.IsHnsEnabled, keyed.AccountKey));
        Assert.Equal((true, false, "id1", null), (managed.UseManagedIdentity, managed.UseWorkloadIdentity, managed.ClientId, managed.AccountKey));
        Assert.Equal((true, null), (workload.UseWorkloadIdentity, workload.ClientId));
        Assert.Equal(new Uri("https://other.example"), workload.SecondaryUri);
        Assert.Equal(BlobClientOptions.ServiceVersion.V2020_02_10, AzureStorageClientOptions.Parse("AccountName=a;AccountKey=k;ServiceVersion=v2020-02-10").ServiceVersion);

        Assert.Throws<ArgumentException>(() => AzureStorageClientOptions.Parse("AccountName=acc"));
        Assert.Throws<ArgumentException>(() => AzureStorageClientOptions.Parse("AccountKey=k"));
        Assert.Contains("allowed values", Assert.Throws<ArgumentException>(() => AzureStorageClientOptions.Parse("AccountName=a;AccountKey=k;ServiceVersion=1999-01-01")).Message);
        Assert.Equal("AccountName=a;AccountKey=k;retry.delay=2",
            AzureStorageClientOptions.GetConnectionStringWithoutCustomOptions("AccountName=a;UseSecondary=true;AccountKey=k;Retry.Delay=3;retry.delay=2;IsHnsEnabled=true"));
    }

    [Fact]
    public async Task Objects_are_written_read_copied_and_deleted_under_a_virtual_bucket()
    {
        var (server, fake) = await StartAsync();
        await using var _ = server;
        var parser = new ConnectionStringParser(fake.ConnectionString(server.Url) + ";BucketName=Tenants;ContentPrefix=root;CanCreateBucket=true");
        var options = VirtualBucketStorageOptions.Parse(parser);
        using var client = VirtualBucketStorageClientFactory.Instance.Create(new AzureStorageClient(parser.ToString()), options);

        var file = At("t1", "a.txt", "docs");
        await client.SafeWriteObjectAsync(file, Text("hello"));
        await client.CopyObjectAsync(file, At("t1", "b.txt", "docs"));
        await client.WriteObjectAsync(At("t1", "c.json"), Text("{}"), "application/json");

        Assert.Equal("hello", Encoding.UTF8.GetString(fake.Containers["tenants"]["root/t1/docs/a.txt"].Data));
        Assert.Equal("hello", await ReadTextAsync(client, At("t1", "b.txt", "docs")));
        using (var reader = new StreamReader(await client.GetObjectStreamAsync(file)))
        {
            Assert.Equal("hello", await reader.ReadToEndAsync());
        }
        var properties = await client.GetObjectPropertiesAsync(At("t1", "c.json"));
        Assert.Equal((true, 2L, "application/json"), (properties.Exists, properties.Length, properties.ContentType));

        await client.DeleteObjectAsync(file);
        Assert.False(await client.ObjectExistsAsync(file));
        Assert.False((await client.GetObjectPropertiesAsync(file)).Exists);
        await client.DeleteObjectAsync(file);
    }

    [Fact]
    public async Task Containers_are_created_once_listed_and_deleted_and_bad_names_refused()
    {
        var (server, fake) = await StartAsync();
        await using var _ = server;
        var client = new AzureStorageClient(fake.ConnectionString(server.Url));

        await client.CreateBucketAsync(new StorageBucket("Media"));
        await client.CreateBucketAsync(new StorageBucket("media"));
        await client.CreateBucketAsync(new StorageBucket("logs"));

        Assert.Equal(new[] { "logs", "media" }, (await client.ListBucketsAsync()).Select(b => b.Name));
        Assert.True(await client.BucketExistsAsync(new StorageBucket("MEDIA")));
        await client.DeleteBucketAsync(new StorageBucket("media"));
        await client.DeleteBucketAsync(new StorageBucket("media"));
        Assert.False(await client.BucketExistsAsync(new StorageBucket("media")));
        Assert.Equal(StorageExceptionCode.InvalidResourceName, (await Assert.ThrowsAsync<StorageException>(() => client.CreateBucketAsync(new StorageBucket("a--b")))).Code);
    }

    [Fact]
    public async Task Missing_containers_and_blobs_map_to_storage_errors()
    {
        var (server, fake) = await StartAsync();
        await using var _ = server;
        var client = new AzureStorageClient(fake.ConnectionString(server.Url));
        await client.CreateBucketAsync(new StorageBucket("data"));

        Assert.Equal(StorageExceptionCode.LocationNotFound, (await Assert.ThrowsAsync<StorageException>(() => client.ReadObjectAsync(At("data", "none"), new MemoryStream()))).Code);
        Assert.Equal(StorageExceptionCode.LocationNotFound, (await Assert.ThrowsAsync<StorageException>(() => client.GetObjectStreamAsync(At("data", "none")))).Code);
        Assert.Equal(StorageExceptionCode.BucketNotFound, (await Assert.ThrowsAsync<StorageException>(() => client.ReadObjectAsync(At("nobucket", "x"), new MemoryStream()))).Code);
        Assert.Equal(StorageExceptionCode.BucketNotFound, (await Assert.ThrowsAsync<StorageException>(() => client.WriteObjectAsync(At("nobucket", "x"), Text("x")))).Code);
        Assert.Equal(StorageExceptionCode.BucketNotFound, (await Assert.ThrowsAsync<StorageException>(() => client.CopyObjectAsync(At("data", "x"), At("nobucket", "x")))).Code);
    }

    [Fact]
    public async Task Items_are_listed_by_folder_or_recursively_with_skip_take_and_glob()
    {
        var (server, fake) = await StartAsync();
        await using var _ = server;
        var client = new AzureStorageClient(fake.ConnectionString(server.Url));
        await client.CreateBucketAsync(new StorageBucket("data"));
        foreach (var key in new[] { "sys/a.txt", "sys/b/c.txt", "sys/b/d.log", "sys/c.txt", "sys/e/f.txt" })
        {
            var levels = key.Split('/');
            await client.WriteObjectAsync(At("data", levels[^1], levels[..^1]), Text(key));
        }
        fake.PageSize = 2;
        var root = At("data", null, "sys");

        var flat = await client.GetItemsAsync(new GetItemsRequest { Location = root, ItemQueryType = ItemQueryType.FilesAndDirectoriesNonRecursive, SystemPrefixLength = 3 });
        var recursive = await client.GetItemsAsync(new GetItemsRequest { Location = root, ItemQueryType = ItemQueryType.FilesFlatRecursive, SystemPrefixLength = 3 });
        var page = await client.GetItemsAsync(new GetItemsRequest { Location = root, ItemQueryType = ItemQueryType.FilesFlatRecursive, SystemPrefixLength = 3, Skip = 1, Take = 2 });
        var globbed = await client.GetItemsAsync(new GetItemsRequest { Location = root, ItemQueryType = ItemQueryType.FilesFlatRecursive, SystemPrefixLength = 3, Filter = new GetItemsFilter { FileNameGlob = "**/*.txt" } });

        // Each page of the service lists its folders before its files.
        Assert.Equal(new[] { "a.txt:File", "b:Directory", "c.txt:File", "e:Directory" }, flat.Items.Select(i => $"{i.FullName}:{i.ItemType}").OrderBy(i => i));
        Assert.Equal(new[] { "a.txt", "b/c.txt", "b/d.log", "c.txt", "e/f.txt" }, recursive.Items.Select(i => i.FullName.Replace('\\', '/')).OrderBy(i => i));
        Assert.Equal(recursive.Items.Skip(1).Take(2).Select(i => i.FullName), page.Items.Select(i => i.FullName));
        Assert.DoesNotContain("b/d.log", globbed.Items.Select(i => i.FullName.Replace('\\', '/')));
    }

    [Fact]
    public async Task Cleanup_deletes_the_blobs_under_the_location_or_the_container_at_its_root()
    {
        var (server, fake) = await StartAsync();
        await using var _ = server;
        var client = new AzureStorageClient(fake.ConnectionString(server.Url));
        await client.CreateBucketAsync(new StorageBucket("data"));
        foreach (var key in new[] { "a", "b", "c" })
        {
            await client.WriteObjectAsync(At("data", key, "old", "x"), Text(key));
        }
        await client.WriteObjectAsync(At("data", "keep", "new"), Text("keep"));

        await client.CleanupLocationAsync(new CleanupFilesRequest { Location = At("data", null, "old"), MaxDegreeOfParallelism = 2, BoundedCapacity = 10, DeleteContainer = true });
        Assert.Equal(new[] { "new/keep" }, fake.Containers["data"].Keys);

        await client.CleanupLocationAsync(new CleanupFilesRequest { Location = new StorageLocation { Bucket = new StorageBucket("data") }, MaxDegreeOfParallelism = 1, BoundedCapacity = 10, DeleteContainer = true });
        Assert.False(fake.Containers.ContainsKey("data"));
    }

    [Fact]
    public async Task Shared_access_links_carry_the_permissions_of_the_mode()
    {
        var (server, fake) = await StartAsync();
        await using var _ = server;
        var client = new AzureStorageClient(fake.ConnectionString(server.Url));
        var expiry = DateTimeOffset.UtcNow.AddHours(1);

        var read = await client.GetObjectAccessInfoAsync(At("Data", "a.txt", "docs"), new StorageAccessPolicy { AccessPolicyMode = StorageAccessMode.Read, SharedAccessExpiryTime = expiry });
        var write = await client.GetObjectAccessInfoAsync(At("data", "a.txt"), new StorageAccessPolicy { AccessPolicyMode = StorageAccessMode.Write });
        var append = await client.GetObjectAccessInfoAsync(At("data", "a.txt"), new StorageAccessPolicy { AccessPolicyMode = StorageAccessMode.Append });

        Assert.True(fake.Containers.ContainsKey("data"));
        Assert.StartsWith($"{server.Url}/{FakeBlobServer.Account}/data/docs/a.txt?", read.Uri);
        Assert.Contains("sp=r&", read.Uri);
        Assert.Contains("sig=", read.Uri);
        Assert.Equal(("GET", 0), (read.Verb, read.Headers.Count));
        Assert.Contains("sp=cw&", write.Uri);
        Assert.Equal(("PUT", "BlockBlob"), (write.Verb, write.Headers["x-ms-blob-type"]));
        Assert.Contains("sp=rcw&", append.Uri);
        var folder = await client.GetObjectAccessInfoAsync(At("data", null, "docs"), new StorageAccessPolicy { AccessPolicyMode = StorageAccessMode.Write });
        Assert.StartsWith($"{server.Url}/{FakeBlobServer.Account}/data?", folder.Uri);
        Assert.Contains("sr=c&", folder.Uri);
        Assert.Equal(HttpMethod.Get, StorageAccessMode.ReadWrite.GetHttpVerb());
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => client.GetObjectAccessInfoAsync(At("data", "a.txt"), new StorageAccessPolicy { AccessPolicyMode = StorageAccessMode.List }));
    }

    [Fact]
    public async Task Directory_links_need_hierarchical_namespaces_and_are_scoped_to_the_folder()
    {
        var (server, fake) = await StartAsync();
        await using var _ = server;
        var flat = new AzureStorageClient(fake.ConnectionString(server.Url));
        var hierarchical = new AzureStorageClient(fake.ConnectionString(server.Url) + ";IsHnsEnabled=true");
        var policy = new StorageAccessPolicy { AccessPolicyMode = StorageAccessMode.ReadWrite };

        await Assert.ThrowsAsync<InvalidOperationException>(() => flat.GetDirectoryAccessInfoAsync(At("data", null, "in"), policy));
        var info = await hierarchical.GetDirectoryAccessInfoAsync(At("data", null, "in", "today"), policy);

        Assert.StartsWith($"{server.Url}/{FakeBlobServer.Account}/data/in/today?", info.Uri);
        Assert.Contains("sr=d&", info.Uri);
        Assert.Contains("sdd=2&", info.Uri);
        Assert.Contains("sp=rl&", info.Uri);
        Assert.Equal(("GET", "BlockBlob"), (info.Verb, info.Headers["x-ms-blob-type"]));
    }

    [Fact]
    public async Task Refused_credentials_make_the_client_invalid()
    {
        var (server, fake) = await StartAsync();
        await using var _ = server;
        var options = new BlobClientOptions();
        options.Retry.MaxRetries = 0;
        var client = new AzureStorageClient(new BlobServiceClient(AzureStorageClientOptions.GetConnectionStringWithoutCustomOptions(fake.ConnectionString(server.Url)), options));
        await client.TestAsync();

        fake.RefuseCredentials = true;
        var error = await Assert.ThrowsAsync<StorageException>(() => client.TestAsync());
        Assert.Equal(StorageExceptionCode.InvalidClient, error.Code);
        Assert.IsType<RequestFailedException>(error.InnerException);
    }
}
