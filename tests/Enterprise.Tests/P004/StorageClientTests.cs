using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Storage.Client;
using UiPath.Storage.Client.Query;
using UiPath.Storage.Client.Transactional;
using Xunit;

namespace Enterprise.Tests.P004;

public class StorageClientTests
{
    // In-memory store keyed by "bucket:path"; writing to a missing bucket fails as a real store does.
    private sealed class MemoryStore : IStorageClient
    {
        public readonly HashSet<string> Buckets = new();
        public readonly Dictionary<string, byte[]> Objects = new();
        private static string Key(StorageLocation l) => l.Bucket.Name + ":" + l.ToPath();

        public Task TestAsync(CancellationToken cancellationToken = default) => Task.CompletedTask;
        public Task<IEnumerable<StorageBucket>> ListBucketsAsync(CancellationToken cancellationToken = default) => Task.FromResult(Buckets.Select(b => new StorageBucket(b)));
        public Task<bool> BucketExistsAsync(StorageBucket bucket, CancellationToken cancellationToken = default) => Task.FromResult(Buckets.Contains(bucket.Name));
        public Task CreateBucketAsync(StorageBucket bucket, CancellationToken cancellationToken = default) { Buckets.Add(bucket.Name); return Task.CompletedTask; }
        public Task DeleteBucketAsync(StorageBucket bucket, CancellationToken cancellationToken = default) { Buckets.Remove(bucket.Name); return Task.CompletedTask; }
        public Task<bool> ObjectExistsAsync(StorageLocation location, CancellationToken cancellationToken = default) => Task.FromResult(Objects.ContainsKey(Key(location)));
        public Task ReadObjectAsync(StorageLocation location, Stream stream, CancellationToken cancellationToken = default) => stream.WriteAsync(Objects[Key(location)], cancellationToken).AsTask();
        public Task<Stream> GetObjectStreamAsync(StorageLocation location, CancellationToken cancellationToken = default) => Task.FromResult<Stream>(new MemoryStream(Objects[Key(location)]));
        public Task WriteObjectAsync(StorageLocation location, Stream stream, CancellationToken cancellationToken = default) => WriteObjectAsync(location, stream, null, cancellationToken);
        public Task WriteObjectAsync(StorageLocation location, Stream stream, string contentType, CancellationToken cancellationToken = default)
        {
            if (!Buckets.Contains(location.Bucket.Name)) throw new StorageException("no bucket", StorageExceptionCode.BucketNotFound, null);
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            Objects[Key(location)] = buffer.ToArray();
            return Task.CompletedTask;
        }
        public Task CopyObjectAsync(StorageLocation oldLocation, StorageLocation newLocation, CancellationToken cancellationToken = default)
        {
            if (!Buckets.Contains(newLocation.Bucket.Name)) throw new StorageException("no bucket", StorageExceptionCode.BucketNotFound, null);
            Objects[Key(newLocation)] = Objects[Key(oldLocation)];
            return Task.CompletedTask;
        }
        public Task DeleteObjectAsync(StorageLocation location, CancellationToken cancellationToken = default) { Objects.Remove(Key(location)); return Task.CompletedTask; }
        public Task<StorageBlobProperties> GetObjectPropertiesAsync(StorageLocation location, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<GetItemsResponse> GetItemsAsync(GetItemsRequest request, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task CleanupLocationAsync(CleanupFilesRequest request, CancellationToken cancellationToken = default) => throw new NotSupportedException();
    }

    private static Stream Text(string s) => new MemoryStream(Encoding.UTF8.GetBytes(s));

    [Fact]
    public async Task Virtual_bucket_from_connection_string_writes_under_the_real_bucket_and_prefix()
    {
        var parser = new ConnectionStringParser("BucketName=tmh; contentprefix=/root//data/; CanCreateBucket=true; AccountName=acc");
        var options = VirtualBucketStorageOptions.Parse(parser);
        var store = new MemoryStore();
        var client = VirtualBucketStorageClient.Create(store, options);

        await client.SafeWriteObjectAsync(new StorageLocation { Bucket = new StorageBucket("tenant1"), ContentPrefix = new StorageContentPrefix("att"), Key = "a.txt" }, Text("hi"));

        Assert.Equal("AccountName=acc", parser.ToString());
        Assert.Equal(new[] { "tmh" }, store.Buckets);
        Assert.Equal("tmh:root/data/tenant1/att/a.txt", Assert.Single(store.Objects.Keys));
    }

    [Theory]
    [InlineData("a=1;b")]
    [InlineData("a= ")]
    [InlineData(";;")]
    public void Malformed_connection_string_is_refused(string connectionString)
    {
        Assert.Throws<ArgumentException>(() => new ConnectionStringParser(connectionString));
    }

    [Fact]
    public void Typed_value_that_does_not_convert_is_reported()
    {
        var parser = new ConnectionStringParser("CanCreateBucket=yes");
        Assert.Throws<ArgumentException>(() => parser.GetValue<bool>("cancreatebucket"));
        Assert.Equal(0, parser.GetValue<int>("Missing", required: false));
    }

    [Fact]
    public async Task Transactional_delete_is_undone_on_dispose_and_final_on_commit()
    {
        var store = new MemoryStore();
        store.Buckets.Add("b");
        var kept = new StorageLocation { Bucket = new StorageBucket("b"), Key = "kept" };
        var gone = new StorageLocation { Bucket = new StorageBucket("b"), Key = "gone" };
        await store.WriteObjectAsync(kept, Text("1"));
        await store.WriteObjectAsync(gone, Text("2"));
        var states = new List<StorageTransactionState>();

        using (var transaction = store.CreateTransactional())
        {
            transaction.OnTransactionCompleted += (_, e) => states.Add(e.StorageTransactionInfo.State);
            await transaction.DeleteObjectAsync(kept);
            Assert.False(await store.ObjectExistsAsync(kept));
        }
        using (var transaction = store.CreateTransactional())
        {
            transaction.OnTransactionCompleted += (_, e) => states.Add(e.StorageTransactionInfo.State);
            await transaction.DeleteObjectAsync(gone);
            await transaction.CommitAsync();
        }

        Assert.Equal(new[] { StorageTransactionState.RollbackedSuccess, StorageTransactionState.Committed }, states);
        Assert.Equal(new[] { "b:kept" }, store.Objects.Keys);
    }

    [Fact]
    public async Task Transactional_write_and_copy_create_the_missing_bucket_of_their_target()
    {
        var store = new MemoryStore();
        var source = new StorageLocation { Bucket = new StorageBucket("a"), Key = "x" };
        var target = new StorageLocation { Bucket = new StorageBucket("b"), Key = "y" };

        using (var transaction = store.CreateTransactional())
        {
            await transaction.WriteObjectAsync(source, Text("1"));
            await transaction.CopyObjectAsync(source, target);
            await transaction.CommitAsync();
        }

        Assert.Equal(new[] { "a", "b" }, store.Buckets.OrderBy(b => b));
        Assert.Equal("1", Encoding.UTF8.GetString(store.Objects["b:y"]));
    }
}
