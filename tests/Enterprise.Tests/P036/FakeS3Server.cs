using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Http;

namespace Enterprise.Tests.P036;

// An in-memory S3-compatible endpoint (path-style addressing) with the calls the S3 storage client makes:
// buckets, objects, copies, listings (prefix, delimiter, pages), multi-object delete and multipart uploads.
internal sealed class FakeS3Server
{
    public sealed record S3Object(byte[] Data, string ContentType, DateTime Modified);

    public readonly ConcurrentDictionary<string, SortedDictionary<string, S3Object>> Buckets = new();
    public readonly ConcurrentDictionary<string, SortedDictionary<int, byte[]>> Uploads = new();
    public readonly ConcurrentQueue<string> Calls = new();
    public readonly Dictionary<string, XElement> BucketSettings = new();
    public int PageSize { get; set; } = 1000;
    public int CompletedMultipartUploads;
    public int AbortedMultipartUploads;
    public bool RefuseCredentials { get; set; }

    private static readonly XNamespace Ns = "http://s3.amazonaws.com/doc/2006-03-01/";

    public async Task HandleAsync(HttpContext context)
    {
        var request = context.Request;
        var path = Uri.UnescapeDataString(request.Path.Value!.TrimStart('/'));
        var slash = path.IndexOf('/');
        var bucket = slash < 0 ? path : path[..slash];
        var key = slash < 0 ? "" : path[(slash + 1)..];
        var query = request.Query;
        Calls.Enqueue($"{request.Method} {path}{request.QueryString}");

        if (RefuseCredentials)
        {
            await ErrorAsync(context, 403, "InvalidAccessKeyId");
            return;
        }

        if (bucket.Length == 0)
        {
            await XmlAsync(context, new XElement(Ns + "ListAllMyBucketsResult",
                new XElement(Ns + "Owner", new XElement(Ns + "ID", "owner")),
                new XElement(Ns + "Buckets", Buckets.Keys.OrderBy(b => b).Select(b =>
                    new XElement(Ns + "Bucket", new XElement(Ns + "Name", b), new XElement(Ns + "CreationDate", "2024-01-01T00:00:00.000Z"))))));
            return;
        }

        if (key.Length == 0)
        {
            await HandleBucketAsync(context, bucket);
            return;
        }

        if (!Buckets.TryGetValue(bucket, out var objects))
        {
            await ErrorAsync(context, 404, "NoSuchBucket");
            return;
        }

        var body = await ReadBodyAsync(request);
        switch (request.Method)
        {
            case "PUT" when request.Headers.ContainsKey("x-amz-copy-source"):
                var source = Uri.UnescapeDataString(request.Headers["x-amz-copy-source"].ToString()).TrimStart('/');
                var sourceSlash = source.IndexOf('/');
                if (!Buckets.TryGetValue(source[..sourceSlash], out var sourceObjects))
                {
                    await ErrorAsync(context, 404, "NoSuchBucket");
                    return;
                }
                if (!sourceObjects.TryGetValue(source[(sourceSlash + 1)..], out var sourceObject))
                {
                    await ErrorAsync(context, 404, "NoSuchKey");
                    return;
                }
                lock (objects) objects[key] = sourceObject with { Modified = DateTime.UtcNow };
                await XmlAsync(context, new XElement(Ns + "CopyObjectResult", new XElement(Ns + "ETag", ETag(sourceObject.Data)), new XElement(Ns + "LastModified", "2024-01-01T00:00:00.000Z")));
                return;
            case "PUT" when query.ContainsKey("uploadId"):
                Uploads[query["uploadId"]!][int.Parse(query["partNumber"]!)] = body;
                context.Response.Headers.ETag = ETag(body);
                return;
            case "PUT":
                lock (objects) objects[key] = new S3Object(body, request.ContentType, DateTime.UtcNow);
                context.Response.Headers.ETag = ETag(body);
                return;
            case "POST" when query.ContainsKey("uploads"):
                var uploadId = Guid.NewGuid().ToString("N");
                Uploads[uploadId] = new SortedDictionary<int, byte[]>();
                await XmlAsync(context, new XElement(Ns + "InitiateMultipartUploadResult",
                    new XElement(Ns + "Bucket", bucket), new XElement(Ns + "Key", key), new XElement(Ns + "UploadId", uploadId)));
                return;
            case "POST" when query.ContainsKey("uploadId"):
                Uploads.TryRemove(query["uploadId"]!, out var parts);
                lock (objects) objects[key] = new S3Object(parts!.Values.SelectMany(p => p).ToArray(), request.ContentType, DateTime.UtcNow);
                Interlocked.Increment(ref CompletedMultipartUploads);
                await XmlAsync(context, new XElement(Ns + "CompleteMultipartUploadResult",
                    new XElement(Ns + "Bucket", bucket), new XElement(Ns + "Key", key), new XElement(Ns + "ETag", "\"e\"")));
                return;
            case "DELETE" when query.ContainsKey("uploadId"):
                Uploads.TryRemove(query["uploadId"]!, out _);
                Interlocked.Increment(ref AbortedMultipartUploads);
                context.Response.StatusCode = 204;
                return;
            case "DELETE":
                lock (objects) objects.Remove(key);
                context.Response.StatusCode = 204;
                return;
            case "GET":
            case "HEAD":
                S3Object found;
                lock (objects)
                {
                    if (!objects.TryGetValue(key, out found!))
                    {
                        found = null!;
                    }
                }
                if (found == null)
                {
                    await ErrorAsync(context, 404, "NoSuchKey");
                    return;
                }
                context.Response.ContentType = found.ContentType ?? "binary/octet-stream";
                context.Response.ContentLength = found.Data.Length;
                context.Response.Headers.LastModified = found.Modified.ToString("R");
                context.Response.Headers.ETag = ETag(found.Data);
                if (request.Method == "GET")
                {
                    await context.Response.Body.WriteAsync(found.Data);
                }
                return;
        }

        context.Response.StatusCode = 501;
    }

    private async Task HandleBucketAsync(HttpContext context, string bucket)
    {
        var request = context.Request;
        var query = request.Query;
        var exists = Buckets.TryGetValue(bucket, out var objects);

        if (request.Method == "PUT" && (query.ContainsKey("cors") || query.ContainsKey("publicAccessBlock")))
        {
            var settings = XElement.Parse(Encoding.UTF8.GetString(await ReadBodyAsync(request)));
            lock (BucketSettings) BucketSettings[bucket + "?" + (query.ContainsKey("cors") ? "cors" : "publicAccessBlock")] = settings;
            return;
        }

        if (request.Method == "PUT")
        {
            if (!Regex.IsMatch(bucket, "^[a-z0-9][a-z0-9.-]{2,62}$"))
            {
                await ErrorAsync(context, 400, "InvalidBucketName");
                return;
            }
            if (!Buckets.TryAdd(bucket, new SortedDictionary<string, S3Object>(StringComparer.Ordinal)))
            {
                await ErrorAsync(context, 409, "BucketAlreadyOwnedByYou");
            }
            return;
        }

        if (!exists)
        {
            await ErrorAsync(context, 404, "NoSuchBucket");
            return;
        }

        switch (request.Method)
        {
            case "HEAD":
                return;
            case "GET" when query.ContainsKey("acl"):
                await XmlAsync(context, new XElement(Ns + "AccessControlPolicy",
                    new XElement(Ns + "Owner", new XElement(Ns + "ID", "owner")), new XElement(Ns + "AccessControlList")));
                return;
            case "GET" when query.ContainsKey("location"):
                await XmlAsync(context, new XElement(Ns + "LocationConstraint"));
                return;
            case "GET":
                await ListAsync(context, bucket, objects!);
                return;
            case "POST" when query.ContainsKey("delete"):
                var document = XElement.Parse(Encoding.UTF8.GetString(await ReadBodyAsync(request)));
                var keys = document.Descendants().Where(e => e.Name.LocalName == "Key").Select(e => e.Value).ToList();
                lock (objects!) keys.ForEach(k => objects.Remove(k));
                Calls.Enqueue($"deleted {keys.Count}");
                await XmlAsync(context, new XElement(Ns + "DeleteResult", keys.Select(k => new XElement(Ns + "Deleted", new XElement(Ns + "Key", k)))));
                return;
            case "DELETE":
                if (objects!.Count > 0)
                {
                    await ErrorAsync(context, 409, "BucketNotEmpty");
                    return;
                }
                Buckets.TryRemove(bucket, out _);
                context.Response.StatusCode = 204;
                return;
        }

        context.Response.StatusCode = 501;
    }

    private async Task ListAsync(HttpContext context, string bucket, SortedDictionary<string, S3Object> objects)
    {
        var query = context.Request.Query;
        var prefix = query["prefix"].ToString();
        var delimiter = query["delimiter"].ToString();
        var start = query["continuation-token"].ToString();

        // Every key or common prefix in order; a page holds PageSize entries.
        var entries = new SortedDictionary<string, S3Object>(StringComparer.Ordinal);
        lock (objects)
        {
            foreach (var (name, value) in objects.Where(o => o.Key.StartsWith(prefix, StringComparison.Ordinal)))
            {
                var rest = name[prefix.Length..];
                var cut = delimiter.Length > 0 ? rest.IndexOf(delimiter, StringComparison.Ordinal) : -1;
                entries[cut < 0 ? name : prefix + rest[..(cut + 1)]] = cut < 0 ? value : null!;
            }
        }

        var page = entries.Where(e => string.CompareOrdinal(e.Key, start) > 0 || start.Length == 0).Take(PageSize + 1).ToList();
        var truncated = page.Count > PageSize;
        page = page.Take(PageSize).ToList();

        await XmlAsync(context, new XElement(Ns + "ListBucketResult",
            new XElement(Ns + "Name", bucket),
            new XElement(Ns + "Prefix", prefix),
            new XElement(Ns + "KeyCount", page.Count),
            new XElement(Ns + "MaxKeys", PageSize),
            new XElement(Ns + "IsTruncated", truncated ? "true" : "false"),
            truncated ? new XElement(Ns + "NextContinuationToken", page[^1].Key) : null,
            page.Where(e => e.Value != null).Select(e => new XElement(Ns + "Contents",
                new XElement(Ns + "Key", e.Key),
                new XElement(Ns + "LastModified", e.Value.Modified.ToString("yyyy-MM-ddTHH:mm:ss.fffZ")),
                new XElement(Ns + "ETag", "\"e\""),
                new XElement(Ns + "Size", e.Value.Data.Length),
                new XElement(Ns + "StorageClass", "STANDARD"))),
            page.Where(e => e.Value == null).Select(e => new XElement(Ns + "CommonPrefixes", new XElement(Ns + "Prefix", e.Key)))));
    }

    private static string ETag(byte[] data) => "\"" + Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant() + "\"";

    private static async Task<byte[]> ReadBodyAsync(HttpRequest request)
    {
        var buffer = new MemoryStream();
        await request.Body.CopyToAsync(buffer);
        var body = buffer.ToArray();
        var sha = request.Headers["x-amz-content-sha256"].ToString();
        return sha.StartsWith("STREAMING-", StringComparison.Ordinal) || request.Headers.ContentEncoding.ToString().Contains("aws-chunked")
            ? DecodeAwsChunked(body)
            : body;
    }

    // aws-chunked: "<hex size>[;chunk-signature=...]\r\n<data>\r\n" until a chunk of size 0, then trailers.
    private static byte[] DecodeAwsChunked(byte[] body)
    {
        var result = new MemoryStream();
        var position = 0;
        while (true)
        {
            var lineEnd = IndexOfCrLf(body, position);
            var header = Encoding.ASCII.GetString(body, position, lineEnd - position);
            var size = Convert.ToInt32(header.Split(';')[0], 16);
            position = lineEnd + 2;
            if (size == 0)
            {
                return result.ToArray();
            }
            result.Write(body, position, size);
            position += size + 2;
        }
    }

    private static int IndexOfCrLf(byte[] body, int from)
    {
        for (var i = from; i < body.Length - 1; i++)
        {
            if (body[i] == '\r' && body[i + 1] == '\n') return i;
        }
        throw new InvalidDataException("aws-chunked body without a chunk header");
    }

    private static async Task XmlAsync(HttpContext context, XElement element)
    {
        context.Response.ContentType = "application/xml";
        await context.Response.WriteAsync("<?xml version=\"1.0\" encoding=\"UTF-8\"?>" + element.ToString(SaveOptions.DisableFormatting));
    }

    private static async Task ErrorAsync(HttpContext context, int status, string code)
    {
        context.Response.StatusCode = status;
        if (context.Request.Method == "HEAD") return;
        await XmlAsync(context, new XElement("Error", new XElement("Code", code), new XElement("Message", code), new XElement("RequestId", "r1")));
    }
}
