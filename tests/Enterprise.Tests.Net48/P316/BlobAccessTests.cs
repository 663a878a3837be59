using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using UiPath.DocumentUnderstanding.Persistence;
using UiPath.DocumentUnderstanding.Persistence.Models;
using Xunit;

namespace Enterprise.Tests.P316
{
    public class BlobAccessTests
    {
        /// <summary>A server that hands out signed links to its own blob store, and serves them.</summary>
        private static FakeServer BlobServer(Func<byte[]> stored = null)
        {
            byte[] blob = null;
            FakeServer server = null;
            server = new FakeServer(r =>
            {
                if (r.Path.EndsWith("GetWriteUri"))
                    return FakeServer.Json(200, $"{{\"Uri\":\"{server.Url}blob/{r.Query["path"]}\",\"Verb\":\"PUT\",\"Headers\":{{\"Keys\":[\"x-ms-blob-type\"],\"Values\":[\"BlockBlob\"]}}}}");
                if (r.Path.EndsWith("GetReadUri"))
                    return FakeServer.Json(200, $"{{\"Uri\":\"{server.Url}blob/{r.Query["path"]}\",\"Verb\":\"GET\"}}");
                if (r.Method == "PUT")
                {
                    blob = r.Body;
                    return FakeServer.Json(201, "");
                }
                return (200, blob ?? stored());
            });
            return server;
        }

        [Fact]
        public async Task A_file_uploaded_through_a_write_link_is_zipped_and_reads_back_through_a_read_link()
        {
            using var server = BlobServer();
            var client = OrchestratorClientTests.Client(server);

            var writeLink = await client.GetWriteUriByKeyAsync(7, "docs/dom.zip");
            await new CompressedBlobFileAccess(writeLink).Upload(7, "docs/dom.json", "{\"pages\":1}");
            var readLink = await client.GetReadUriByKeyAsync(7, "docs/dom.zip");
            var content = new MemoryStream();
            await new CompressedBlobFileAccess(readLink).Download(7, "docs/dom.json", content);

            Assert.Equal("{\"pages\":1}", Encoding.UTF8.GetString(content.ToArray()));
            var put = server.Requests.Single(r => r.Method == "PUT");
            Assert.Equal(("/blob/docs/dom.zip", "application/zip", "BlockBlob"), (put.Path, put.ContentType, put.Headers["x-ms-blob-type"]));
            using var archive = new ZipArchive(new MemoryStream(put.Body));
            Assert.Equal("dom.json", archive.Entries.Single().Name);
            Assert.Equal("/orchestrator_/odata/Buckets(7)/UiPath.Server.Configuration.OData.GetWriteUri", server.Requests[0].Path);
        }

        [Fact]
        public async Task A_zipped_file_is_unpacked_under_its_own_name()
        {
            var zipped = new MemoryStream();
            using (var archive = new ZipArchive(zipped, ZipArchiveMode.Create, true))
            using (var entry = new StreamWriter(archive.CreateEntry("invoice.pdf").Open()))
                entry.Write("%PDF-1.4");
            using var server = BlobServer(() => zipped.ToArray());
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var readLink = await OrchestratorClientTests.Client(server).GetReadUriByKeyAsync(7, "docs/invoice.zip");

                var localPath = await new CompressedBlobFileAccess(readLink).DownloadAndUnpack(7, "docs/invoice.pdf", folder);

                Assert.Equal(Path.Combine(folder, "invoice.pdf"), localPath);
                Assert.Equal("%PDF-1.4", File.ReadAllText(localPath));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task A_link_serves_only_the_verb_it_was_issued_for()
        {
            var readLink = new BlobFileAccessDto("http://127.0.0.1:9/blob", "GET");
            var writeLink = new BlobFileAccessDto("http://127.0.0.1:9/blob", "PUT");

            var upload = await Assert.ThrowsAsync<InvalidOperationException>(() => readLink.Upload(1, "a.json", new MemoryStream()));
            await Assert.ThrowsAsync<InvalidOperationException>(() => writeLink.Download(1, "a.json", new MemoryStream()));

            Assert.Equal("Expected a different access type.", upload.Message);
        }

        [Fact]
        public async Task Objects_and_text_are_uploaded_as_they_are_typed_by_their_file_name()
        {
            using var server = BlobServer();
            var client = OrchestratorClientTests.Client(server);
            var jsonLink = (BlobFileAccessDto)await client.GetWriteUriByKeyAsync(7, "docs/task.json");
            var textLink = (BlobFileAccessDto)await client.GetWriteUriByKeyAsync(7, "docs/text.txt");

            await jsonLink.Upload(7, "docs/task.json", (object)new TaskCompletionRequest(5, action: "Submit"));
            await textLink.Upload(7, "docs/text.txt", "Total: 10");

            var puts = server.Requests.Where(r => r.Method == "PUT").Select(r => (r.ContentType, r.Text));
            Assert.Equal(new[]
            {
                ("application/json", "{\"taskId\":5,\"data\":null,\"action\":\"Submit\"}"),
                ("text/plain", "Total: 10")
            }, puts);
        }
    }
}
