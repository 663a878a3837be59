using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Amazon.S3;
using UiPath.Storage.AWS;
using UiPath.Storage.Client;
using UiPath.Storage.Client.Query;
using Xunit;

namespace Enterprise.Tests.P036;

public class AmazonS3StorageClientTests
{
    private static string ConnectionString(LoopbackHttpServer server, string extra = "")
        => $"ServiceUrl={server.Url};ForcePathStyle=true;UseHttp=true;AccessKey=ak;SecretKey=sk{extra}";

    private static async Task<(LoopbackHttpServer Server, FakeS3Server S3)> StartAsync()
    {
        var s3 = new FakeS3Server();
        return (await LoopbackHttpServer.StartAsync(s3.HandleAsync), s3);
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

    // A stream that can only be read forwards, as a network or pipe stream.
    private sealed class ForwardOnlyStream : MemoryStream
    {
        public ForwardOnlyStream(byte[] data) : base(data) { }
        public override bool CanSeek => false;
    }

    [Fact]
    public void Options_need_keys_unless_default_credentials_and_an_address()
    {
        var options = AmazonS3StorageClientOptions.Parse("EndpointRegion=eu-west-1;AccessKey=a;SecretKey=s;BlockPublicAccess=true;SignatureVersion=4");
        Assert.Equal(("eu-west-1", "a", "s", true, false), (options.EndpointRegion, options.AccessKey, options.SecretKey, options.BlockPublicAccess, options.UseHttp));
        Assert.Null(AmazonS3StorageClientOptions.Parse("UseDefaultCredentials=true;ServiceUrl=http://127.0.0.1:1").AccessKey);

        Assert.Throws<ArgumentException>(() => AmazonS3StorageClientOptions.Parse("EndpointRegion=eu-west-1;SecretKey=s"));
        Assert.Contains("ServiceUrl", Assert.Throws<ArgumentException>(() => AmazonS3StorageClientOptions.Parse("AccessKey=a;SecretKey=s")).Message);
        Assert.Contains("2 or 4", Assert.Throws<ArgumentException>(() => AmazonS3StorageClientOptions.Parse("EndpointRegion=eu-west-1;AccessKey=a;SecretKey=s;SignatureVersion=3")).Message);
        Assert.Contains("SignatureMethod", Assert.Throws<ArgumentException>(() => new AmazonS3StorageClient("EndpointRegion=eu-west-1;AccessKey=a;SecretKey=s;SignatureMethod=MD5")).Message);
    }

    [Fact]
    public async Task Objects_are_written_read_copied_and_deleted_under_a_virtual_bucket()
    {
        var (server, s3) = await StartAsync();
        await using var _ = server;
        // The caller's connection string: the virtual-bucket keys are taken out, the rest builds the S3 client.
        var parser = new ConnectionStringParser(ConnectionString(server, ";BucketName=Tenants;ContentPrefix=root;CanCreateBucket=true"));
        var options = VirtualBucketStorageOptions.Parse(parser);
        using var client = VirtualBucketStorageClientFactory.Instance.Create(new AmazonS3StorageClient(parser.ToString()), options);

        var file = At("t1", "a.txt", "docs");
        await client.SafeWriteObjectAsync(file, Text("hello"));
        await client.CopyObjectAsync(file, At("t1", "b.txt", "docs"));

        Assert.Equal("hello", Encoding.UTF8.GetString(s3.Buckets["tenants"]["root/t1/docs/a.txt"].Data));
        Assert.Equal("hello", await ReadTextAsync(client, At("t1", "b.txt", "docs")));
        var properties = await client.GetObjectPropertiesAsync(file);
        Assert.True(properties.Exists);
        Assert.Equal(5, properties.Length);

        await client.DeleteObjectAsync(file);
        Assert.False(await client.ObjectExistsAsync(file));
        Assert.True(await client.ObjectExistsAsync(At("t1", "b.txt", "docs")));
    }

    [Fact]
    public async Task Stream_of_unknown_length_goes_up_in_parts_when_larger_than_one_part()
    {
        var (server, s3) = await StartAsync();
        await using var _ = server;
        using var client = new AmazonS3StorageClient(ConnectionString(server));
        await client.CreateBucketAsync(new StorageBucket("data"));
        var large = Enumerable.Range(0, 6 * 1024 * 1024).Select(i => (byte)(i % 251)).ToArray();

        await client.WriteObjectAsync(At("data", "large.bin"), new ForwardOnlyStream(large), "application/octet-stream");
        await client.WriteObjectAsync(At("data", "small.txt"), new ForwardOnlyStream(Encoding.UTF8.GetBytes("small")), "text/plain");

        Assert.Equal(1, s3.CompletedMultipartUploads);
        Assert.Equal(large, s3.Buckets["data"]["large.bin"].Data);
        Assert.Equal("small", Encoding.UTF8.GetString(s3.Buckets["data"]["small.txt"].Data));
        Assert.Equal("text/plain", s3.Buckets["data"]["small.txt"].ContentType);
    }

    [Fact]
    public async Task Failed_part_upload_aborts_the_multipart_upload()
    {
        var (server, s3) = await StartAsync();
        await using var _ = server;
        using var client = new AmazonS3StorageClient(ConnectionString(server));
        await client.CreateBucketAsync(new StorageBucket("data"));
        var failing = new FailingAfterStream(9 * 1024 * 1024);

        await Assert.ThrowsAsync<IOException>(() => client.WriteObjectAsync(At("data", "broken.bin"), failing));

        Assert.Equal(1, s3.AbortedMultipartUploads);
        Assert.Empty(s3.Uploads);
        Assert.False(s3.Buckets["data"].ContainsKey("broken.bin"));
    }

    // Gives zeros up to a limit, then fails as a dropped connection would.
    private sealed class FailingAfterStream : Stream
    {
        private long _left;
        public FailingAfterStream(long limit) => _left = limit;
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (_left <= 0) throw new IOException("connection dropped");
            var n = (int)Math.Min(count, _left);
            Array.Clear(buffer, offset, n);
            _left -= n;
            return n;
        }
        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    }

    [Fact]
    public async Task Missing_buckets_and_keys_map_to_storage_errors_and_deletes_of_them_pass()
    {
        var (server, _) = await StartAsync();
        await using var __ = server;
        using var client = new AmazonS3StorageClient(ConnectionString(server));
        await client.CreateBucketAsync(new StorageBucket("data"));

        Assert.Equal(StorageExceptionCode.LocationNotFound, (await Assert.ThrowsAsync<StorageException>(() => client.GetObjectStreamAsync(At("data", "none")))).Code);
        Assert.Equal(StorageExceptionCode.BucketNotFound, (await Assert.ThrowsAsync<StorageException>(() => client.ReadObjectAsync(At("nobucket", "x"), new MemoryStream()))).Code);
        Assert.Equal(StorageExceptionCode.BucketNotFound, (await Assert.ThrowsAsync<StorageException>(() => client.WriteObjectAsync(At("nobucket", "x"), Text("x")))).Code);
        Assert.Equal(StorageExceptionCode.BucketNotFound, (await Assert.ThrowsAsync<StorageException>(() => client.CopyObjectAsync(At("data", "x"), At("nobucket", "x")))).Code);
        Assert.False((await client.GetObjectPropertiesAsync(At("data", "none"))).Exists);
        Assert.False(await client.ObjectExistsAsync(At("nobucket", "x")));

        await client.DeleteObjectAsync(At("nobucket", "x"));
        await client.DeleteBucketAsync(new StorageBucket("nobucket"));
        Assert.False(await client.BucketExistsAsync(new StorageBucket("nobucket")));
        Assert.True(await client.BucketExistsAsync(new StorageBucket("DATA")));
    }

    [Fact]
    public async Task Creating_a_bucket_sets_cors_and_public_block_again_and_refuses_invalid_names()
    {
        var (server, s3) = await StartAsync();
        await using var _ = server;
        using var client = new AmazonS3StorageClient(ConnectionString(server, ";AutoconfigureCorsUrl=https://portal.example;BlockPublicAccess=true"));

        await client.CreateBucketAsync(new StorageBucket("Media"));
        await client.CreateBucketAsync(new StorageBucket("media"));

        Assert.Equal(new[] { "media" }, (await client.ListBucketsAsync()).Select(b => b.Name));
        Assert.Contains("https://portal.example", s3.BucketSettings["media?cors"].ToString());
        Assert.Contains("<RestrictPublicBuckets>true", s3.BucketSettings["media?publicAccessBlock"].ToString());
        Assert.Equal(StorageExceptionCode.InvalidResourceName, (await Assert.ThrowsAsync<StorageException>(() => client.CreateBucketAsync(new StorageBucket("x_")))).Code);
    }

    [Fact]
    public async Task Items_are_listed_in_name_order_across_pages_with_skip_take_and_glob()
    {
        var (server, s3) = await StartAsync();
        await using var _ = server;
        using var client = new AmazonS3StorageClient(ConnectionString(server));
        await client.CreateBucketAsync(new StorageBucket("data"));
        foreach (var key in new[] { "sys/a.txt", "sys/b/c.txt", "sys/b/d.log", "sys/c.txt", "sys/e/f.txt" })
        {
            var levels = key.Split('/');
            await client.WriteObjectAsync(At("data", levels[^1], levels[..^1]), Text(key));
        }
        s3.PageSize = 2;
        var root = At("data", null, "sys");
        var sep = Path.DirectorySeparatorChar;

        var flat = await client.GetItemsAsync(new GetItemsRequest { Location = root, ItemQueryType = ItemQueryType.FilesAndDirectoriesNonRecursive, SystemPrefixLength = 3 });
        var recursive = await client.GetItemsAsync(new GetItemsRequest { Location = root, ItemQueryType = ItemQueryType.FilesFlatRecursive, SystemPrefixLength = 3 });
        var page = await client.GetItemsAsync(new GetItemsRequest { Location = root, ItemQueryType = ItemQueryType.FilesFlatRecursive, SystemPrefixLength = 3, Skip = 1, Take = 2 });
        var globbed = await client.GetItemsAsync(new GetItemsRequest { Location = root, ItemQueryType = ItemQueryType.FilesFlatRecursive, SystemPrefixLength = 3, Filter = new GetItemsFilter { FileNameGlob = "**/*.txt" } });

        Assert.Equal(new[] { "a.txt:File", "b:Directory", "c.txt:File", "e:Directory" }, flat.Items.Select(i => $"{i.FullName}:{i.ItemType}"));
        Assert.Equal(new[] { "a.txt", $"b{sep}c.txt", $"b{sep}d.log", "c.txt", $"e{sep}f.txt" }, recursive.Items.Select(i => i.FullName));
        Assert.Equal(new[] { $"b{sep}c.txt", $"b{sep}d.log" }, page.Items.Select(i => i.FullName));
        Assert.DoesNotContain($"b{sep}d.log", globbed.Items.Select(i => i.FullName));
    }

    [Fact]
    public async Task Cleanup_deletes_every_object_under_the_location_in_batches_and_the_bucket_at_its_root()
    {
        var (server, s3) = await StartAsync();
        await using var _ = server;
        using var client = new AmazonS3StorageClient(ConnectionString(server));
        await client.CreateBucketAsync(new StorageBucket("data"));
        foreach (var key in new[] { "a", "b", "c" })
        {
            await client.WriteObjectAsync(At("data", key, "old", "x"), Text(key));
        }
        await client.WriteObjectAsync(At("data", "keep", "new"), Text("keep"));

        await client.CleanupLocationAsync(new CleanupFilesRequest { Location = At("data", null, "old"), BatchSize = 2, MaxDegreeOfParallelism = 2, BoundedCapacity = 10, DeleteContainer = true });
        Assert.Equal(new[] { "new/keep" }, s3.Buckets["data"].Keys);
        Assert.Equal(new[] { "deleted 2", "deleted 1" }, s3.Calls.Where(c => c.StartsWith("deleted")).OrderByDescending(c => c));

        await client.CleanupLocationAsync(new CleanupFilesRequest { Location = new StorageLocation { Bucket = new StorageBucket("data") }, BatchSize = 10, MaxDegreeOfParallelism = 1, BoundedCapacity = 10, DeleteContainer = true });
        Assert.False(s3.Buckets.ContainsKey("data"));
    }

    [Fact]
    public async Task Signed_links_take_the_scheme_of_an_http_endpoint()
    {
        using var client = new AmazonS3StorageClient("ServiceUrl=http://127.0.0.1:9;ForcePathStyle=true;AccessKey=ak;SecretKey=sk");

        var read = await client.GetObjectAccessInfoAsync(At("data", "a.txt"), new StorageAccessPolicy { AccessPolicyMode = StorageAccessMode.Read, SharedAccessExpiryTime = DateTimeOffset.UtcNow.AddMinutes(5) });

        Assert.StartsWith("http://127.0.0.1:9/data/a.txt?", read.Uri);
    }

    [Fact]
    public async Task Signed_links_carry_the_external_address_and_the_verb_of_the_mode()
    {
        using var client = new AmazonS3StorageClient("ServiceUrl=http://127.0.0.1:9;ExternalServiceUrl=https://files.example;ForcePathStyle=true;AccessKey=ak;SecretKey=sk");
        var expiry = DateTimeOffset.UtcNow.AddMinutes(5);

        var read = await client.GetObjectAccessInfoAsync(At("Data", "a.txt", "docs"), new StorageAccessPolicy { AccessPolicyMode = StorageAccessMode.Read, SharedAccessExpiryTime = expiry });
        var write = await client.GetObjectAccessInfoAsync(At("data", "a.txt"), new StorageAccessPolicy { AccessPolicyMode = StorageAccessMode.Write, SharedAccessExpiryTime = expiry, ContentType = "text/plain" });

        Assert.StartsWith("https://files.example/data/docs/a.txt?", read.Uri);
        Assert.Contains("Signature=", read.Uri);
        Assert.Equal(("GET", "PUT"), (read.Verb, write.Verb));
        Assert.Equal(HttpVerb.PUT, StorageAccessMode.ReadWriteVersions.GetHttpVerb());
        Assert.Throws<ArgumentOutOfRangeException>(() => StorageAccessMode.List.GetHttpVerb());
        await Assert.ThrowsAsync<InvalidOperationException>(() => client.GetDirectoryAccessInfoAsync(At("data", null), new StorageAccessPolicy()));
    }

    [Fact]
    public async Task Refused_credentials_make_the_client_invalid()
    {
        var (server, s3) = await StartAsync();
        await using var _ = server;
        using var client = new AmazonS3StorageClient(ConnectionString(server));
        await client.TestAsync();

        s3.RefuseCredentials = true;
        var error = await Assert.ThrowsAsync<StorageException>(() => client.TestAsync());
        Assert.Equal(StorageExceptionCode.InvalidClient, error.Code);
        Assert.IsType<AmazonS3Exception>(error.InnerException);
    }
}
