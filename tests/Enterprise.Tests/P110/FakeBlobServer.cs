using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Http;

namespace Enterprise.Tests.P110;

// An in-memory blob endpoint (account name as the first path segment, as local emulators have it) with the
// calls the blob storage client and the copy jobs make: account info, containers, block blobs, ranged reads,
// server-side copies from an address on this endpoint and flat or hierarchical listings in pages.
internal sealed class FakeBlobServer
{
    public sealed record Blob(byte[] Data, string ContentType, DateTimeOffset Created, DateTimeOffset Modified, bool Copied);

    public const string Account = "devstoreaccount1";
    public const string AccountKey = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";

    public readonly ConcurrentDictionary<string, SortedDictionary<string, Blob>> Containers = new();
    public readonly ConcurrentQueue<string> Calls = new();
    public int PageSize { get; set; } = 5000;
    public bool RefuseCredentials { get; set; }
    public string FailCopiesFrom { get; set; }

    public string ConnectionString(string url) =>
        $"DefaultEndpointsProtocol=http;AccountName={Account};AccountKey={AccountKey};BlobEndpoint={url}/{Account};Retry.MaxRetries=0";

    public async Task HandleAsync(HttpContext context)
    {
        var request = context.Request;
        var segments = request.Path.Value!.TrimStart('/').Split('/', 3);
        var container = segments.Length > 1 ? Uri.UnescapeDataString(segments[1]) : "";
        var blob = segments.Length > 2 ? Uri.UnescapeDataString(segments[2]) : "";
        var query = request.Query;
        Calls.Enqueue($"{request.Method} {request.Path}{request.QueryString}");

        if (RefuseCredentials)
        {
            await ErrorAsync(context, 403, "AuthenticationFailed");
            return;
        }

        if (container.Length == 0)
        {
            if (query["restype"] == "account")
            {
                context.Response.Headers["x-ms-sku-name"] = "Standard_LRS";
                context.Response.Headers["x-ms-account-kind"] = "StorageV2";
                return;
            }
            await XmlAsync(context, new XElement("EnumerationResults",
                new XElement("Containers", Containers.Keys.OrderBy(c => c, StringComparer.Ordinal).Select(c => new XElement("Container",
                    new XElement("Name", c),
                    new XElement("Properties", new XElement("Last-Modified", DateTimeOffset.UtcNow.ToString("R")), new XElement("Etag", "0x1")),
                    new XElement("Metadata")))),
                new XElement("NextMarker")));
            return;
        }

        var exists = Containers.TryGetValue(container, out var blobs);
        if (query["restype"] == "container")
        {
            await HandleContainerAsync(context, container, exists, blobs);
            return;
        }

        if (!exists)
        {
            await ErrorAsync(context, 404, "ContainerNotFound");
            return;
        }

        switch (request.Method)
        {
            case "PUT" when request.Headers.ContainsKey("x-ms-copy-source"):
                var source = new Uri(request.Headers["x-ms-copy-source"].ToString()).AbsolutePath.TrimStart('/').Split('/', 3);
                Blob sourceBlob = null;
                if (Containers.TryGetValue(Uri.UnescapeDataString(source[1]), out var sourceBlobs))
                {
                    lock (sourceBlobs) sourceBlobs.TryGetValue(Uri.UnescapeDataString(source[2]), out sourceBlob);
                }
                if (sourceBlob == null || (FailCopiesFrom != null && source[2].Contains(FailCopiesFrom)))
                {
                    await ErrorAsync(context, 404, "CannotVerifyCopySource");
                    return;
                }
                lock (blobs!) blobs[blob] = sourceBlob with { Modified = DateTimeOffset.UtcNow, Copied = true };
                SetBlobHeaders(context, blobs[blob]);
                context.Response.StatusCode = 202;
                return;
            case "PUT":
                var buffer = new MemoryStream();
                await request.Body.CopyToAsync(buffer);
                var now = DateTimeOffset.UtcNow;
                lock (blobs!) blobs[blob] = new Blob(buffer.ToArray(), request.Headers["x-ms-blob-content-type"].FirstOrDefault() ?? "application/octet-stream", now, now, false);
                context.Response.Headers.ETag = "\"0x1\"";
                context.Response.Headers.LastModified = now.ToString("R");
                context.Response.StatusCode = 201;
                return;
        }

        Blob found;
        lock (blobs!) blobs.TryGetValue(blob, out found);
        if (found == null)
        {
            await ErrorAsync(context, 404, "BlobNotFound");
            return;
        }

        switch (request.Method)
        {
            case "HEAD":
                SetBlobHeaders(context, found);
                context.Response.ContentLength = found.Data.Length;
                return;
            case "GET":
                SetBlobHeaders(context, found);
                var range = Regex.Match(request.Headers["x-ms-range"].FirstOrDefault() ?? request.Headers.Range.ToString(), @"bytes=(\d+)-(\d*)");
                var start = range.Success ? long.Parse(range.Groups[1].Value) : 0;
                var end = range.Success && range.Groups[2].Length > 0 ? Math.Min(long.Parse(range.Groups[2].Value), found.Data.Length - 1) : found.Data.Length - 1;
                if (range.Success && found.Data.Length > 0)
                {
                    context.Response.StatusCode = 206;
                    context.Response.Headers.ContentRange = $"bytes {start}-{end}/{found.Data.Length}";
                }
                context.Response.ContentLength = end - start + 1;
                await context.Response.Body.WriteAsync(found.Data.AsMemory((int)start, (int)(end - start + 1)));
                return;
            case "DELETE":
                lock (blobs) blobs.Remove(blob);
                context.Response.StatusCode = 202;
                return;
        }

        context.Response.StatusCode = 501;
    }

    private async Task HandleContainerAsync(HttpContext context, string container, bool exists, SortedDictionary<string, Blob> blobs)
    {
        var request = context.Request;
        if (request.Method == "PUT")
        {
            if (!Regex.IsMatch(container, "^[a-z0-9](?!.*--)[a-z0-9-]{1,61}[a-z0-9]$"))
            {
                await ErrorAsync(context, 400, "InvalidResourceName");
                return;
            }
            if (!Containers.TryAdd(container, new SortedDictionary<string, Blob>(StringComparer.Ordinal)))
            {
                await ErrorAsync(context, 409, "ContainerAlreadyExists");
                return;
            }
            context.Response.Headers.ETag = "\"0x1\"";
            context.Response.Headers.LastModified = DateTimeOffset.UtcNow.ToString("R");
            context.Response.StatusCode = 201;
            return;
        }

        if (!exists)
        {
            await ErrorAsync(context, 404, "ContainerNotFound");
            return;
        }

        if (request.Method == "DELETE")
        {
            Containers.TryRemove(container, out _);
            context.Response.StatusCode = 202;
            return;
        }

        if (request.Query["comp"] == "list")
        {
            await ListAsync(context, container, blobs);
            return;
        }

        context.Response.Headers.ETag = "\"0x1\"";
        context.Response.Headers.LastModified = DateTimeOffset.UtcNow.ToString("R");
    }

    private async Task ListAsync(HttpContext context, string container, SortedDictionary<string, Blob> blobs)
    {
        var query = context.Request.Query;
        var prefix = query["prefix"].ToString();
        var delimiter = query["delimiter"].ToString();
        var marker = query["marker"].ToString();
        var pageSize = int.TryParse(query["maxresults"], out var max) ? Math.Min(max, PageSize) : PageSize;

        // Every blob or blob prefix in order; a page holds pageSize entries.
        var entries = new SortedDictionary<string, Blob>(StringComparer.Ordinal);
        lock (blobs)
        {
            foreach (var (name, value) in blobs.Where(b => b.Key.StartsWith(prefix, StringComparison.Ordinal)))
            {
                var rest = name[prefix.Length..];
                var cut = delimiter.Length > 0 ? rest.IndexOf(delimiter, StringComparison.Ordinal) : -1;
                entries[cut < 0 ? name : prefix + rest[..(cut + 1)]] = cut < 0 ? value : null;
            }
        }

        var page = entries.Where(e => marker.Length == 0 || string.CompareOrdinal(e.Key, marker) >= 0).Take(pageSize + 1).ToList();
        var next = page.Count > pageSize ? page[^1].Key : "";
        page = page.Take(pageSize).ToList();

        await XmlAsync(context, new XElement("EnumerationResults",
            new XAttribute("ContainerName", container),
            new XElement("Prefix", prefix),
            new XElement("MaxResults", pageSize),
            new XElement("Delimiter", delimiter),
            new XElement("Blobs", page.Select(e => e.Value == null
                ? new XElement("BlobPrefix", new XElement("Name", e.Key))
                : new XElement("Blob",
                    new XElement("Name", e.Key),
                    new XElement("Properties",
                        new XElement("Creation-Time", e.Value.Created.ToString("R")),
                        new XElement("Last-Modified", e.Value.Modified.ToString("R")),
                        new XElement("Etag", "0x1"),
                        new XElement("Content-Length", e.Value.Data.Length),
                        new XElement("Content-Type", e.Value.ContentType),
                        new XElement("BlobType", "BlockBlob"))))),
            new XElement("NextMarker", next)));
    }

    private static void SetBlobHeaders(HttpContext context, Blob blob)
    {
        var headers = context.Response.Headers;
        headers.ETag = "\"0x1\"";
        headers.LastModified = blob.Modified.ToString("R");
        headers["x-ms-creation-time"] = blob.Created.ToString("R");
        headers["x-ms-blob-type"] = "BlockBlob";
        headers.ContentType = blob.ContentType;
        if (blob.Copied)
        {
            headers["x-ms-copy-id"] = "copy-1";
            headers["x-ms-copy-status"] = "success";
        }
    }

    private static async Task XmlAsync(HttpContext context, XElement element)
    {
        context.Response.ContentType = "application/xml";
        await context.Response.WriteAsync("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + element.ToString(SaveOptions.DisableFormatting));
    }

    private static async Task ErrorAsync(HttpContext context, int status, string code)
    {
        context.Response.StatusCode = status;
        context.Response.Headers["x-ms-error-code"] = code;
        if (context.Request.Method == "HEAD") return;
        await XmlAsync(context, new XElement("Error", new XElement("Code", code), new XElement("Message", code)));
    }
}
