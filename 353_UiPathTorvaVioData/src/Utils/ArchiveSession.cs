/*
 * Wraps a System.IO.Compression.ZipArchive opened on a file path or a caller's stream. The session
 * closes the stream on Dispose only when it opened the stream itself. The write methods add text,
 * file or taxonomy entries and need Create mode. The read methods find entries by a
 * slash-normalized, case-insensitive name and need Read mode. Taxonomies round-trip as JSON:
 * WriteTaxonomy maps a filtered DocumentTaxonomy to the contract form before writing, and
 * GetTaxonomy maps the deserialized contract back.
 */
using System;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.Utils;
using TaxonomyContracts = UiPath.DocumentProcessing.Contracts.Taxonomy;

namespace UiPath.TorvaVio.Data.Utils
{
    internal sealed class ArchiveSession : IDisposable
    {
        private readonly Stream _zippedStream;
        private readonly System.IO.Compression.ZipArchive _archive;
        private readonly bool _ownsDestinationStream;

        /// <summary>
        /// Create mode creates or overwrites the file for read/write, Read mode opens it read-only,
        /// and Update mode opens an existing file for read/write.
        /// </summary>
        public ArchiveSession(string archiveFilePath, System.IO.Compression.ZipArchiveMode archiveMode)
            : this(new FileStream(archiveFilePath, archiveMode == System.IO.Compression.ZipArchiveMode.Create ? FileMode.Create : FileMode.Open,
                archiveMode == System.IO.Compression.ZipArchiveMode.Read ? FileAccess.Read : FileAccess.ReadWrite), archiveMode, true)
        {
        }

        public ArchiveSession(Stream zippedStream, System.IO.Compression.ZipArchiveMode archiveMode)
            : this(zippedStream, archiveMode, false)
        {
        }

        private ArchiveSession(Stream zippedStream, System.IO.Compression.ZipArchiveMode archiveMode, bool ownsDestinationStream)
        {
            Check.NotNull(zippedStream, "zippedStream");
            _ownsDestinationStream = ownsDestinationStream;
            _zippedStream = zippedStream;
            // leaveOpen is the inverse of ownership, so a caller's stream survives disposal while
            // a session-opened file is closed by the archive.
            _archive = new System.IO.Compression.ZipArchive(_zippedStream, archiveMode, !_ownsDestinationStream);
        }

        public async Task WriteTextFile(string fileName, string content)
        {
            Check.NotEmpty(fileName, "fileName");
            Check.NotEmpty(content, "content");
            // An archive in Update mode passes neither the write checks (Create) nor the read
            // checks (Read).
            Check.Condition(_archive.Mode == System.IO.Compression.ZipArchiveMode.Create, "Archive must be created with ZipArchiveMode.Create when writing to it");

            var entry = _archive.CreateEntry(fileName, System.IO.Compression.CompressionLevel.Optimal);
            // Disposing the writer closes the entry stream, which lets the next entry be created.
            using (var writer = new StreamWriter(entry.Open()))
            {
                await writer.WriteAsync(content).ConfigureAwait(false);
            }
        }

        public async Task CopyFileToZip(string destinationFileName, string sourceFilePath)
        {
            Check.NotEmpty(destinationFileName, "destinationFileName");
            Check.NotEmpty(sourceFilePath, "sourceFilePath");
            Check.Condition(_archive.Mode == System.IO.Compression.ZipArchiveMode.Create, "Archive must be created with ZipArchiveMode.Create when writing to it");

            using (var fs = new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                await CopyFileToZipFromStream(destinationFileName, fs);
            }
        }

        /// <summary>
        /// Copies from the stream's current position and leaves the stream open for the caller to
        /// dispose.
        /// </summary>
        public async Task CopyFileToZipFromStream(string destinationFileName, Stream fs)
        {
            Check.NotEmpty(destinationFileName, "destinationFileName");
            Check.Condition(_archive.Mode == System.IO.Compression.ZipArchiveMode.Create, "Archive must be created with ZipArchiveMode.Create when writing to it");

            var zipEntry = _archive.CreateEntry(destinationFileName, System.IO.Compression.CompressionLevel.Optimal);

            using (var zipFileStream = zipEntry.Open())
            {
                await fs.CopyToAsync(zipFileStream).ConfigureAwait(false);
            }
        }

        public Task WriteTaxonomy(string fileName, DocumentTaxonomy taxonomy, string[] documentTypeIdsToExport)
        {
            Check.NotEmpty(fileName, "fileName");
            Check.NotNull(taxonomy, "taxonomy");
            Check.NotNull(documentTypeIdsToExport, "documentTypeIdsToExport");
            Check.Condition(_archive.Mode == System.IO.Compression.ZipArchiveMode.Create, "Archive must be created with ZipArchiveMode.Create when writing to it");

            // Ids match case-insensitively, so "invoice" selects a type with id "Invoice"; unknown
            // ids are ignored.
            var documentTypesToExport = taxonomy.DocumentTypes.Where(d => documentTypeIdsToExport.Contains(d.DocumentTypeId, StringComparer.OrdinalIgnoreCase)).ToImmutableArray();
            var groupsToExport = documentTypesToExport.Select(d => d.Group).Distinct().ToArray();
            // Only groups used by the exported types are kept, and each group's categories are
            // rebuilt from those types. Example: if the exported types in group "Finance" have
            // categories A, A and B, that group gets [A, B]. Group names here are compared
            // case-sensitively.
            var groupsWithCategories = taxonomy.Groups
                                               .Where(g => groupsToExport.Contains(g.Name))
                                               .Select(g => new DocumentGroup(
                                                                              g.Name,
                                                                              documentTypesToExport.Where(t => string.Equals(t.Group, g.Name, StringComparison.Ordinal)).Select(t => t.Category).Distinct().ToImmutableArray()
                                                           ))
                                               .ToImmutableArray();

            var documentTaxonomy = new DocumentTaxonomy(documentTypesToExport, groupsWithCategories, taxonomy.SupportedLanguages);
            var taxonomyContract = TaxonomyModelMapper.Map(documentTaxonomy);
            var taxonomyContent = taxonomyContract.Serialize();

            // The checks above throw synchronously, while write errors surface through the
            // returned task.
            return WriteTextFile(fileName, taxonomyContent);
        }

        public async Task<string> GetFileContent(string fileName)
        {
            Check.NotEmpty(fileName, "fileName");
            Check.Condition(_archive.Mode == System.IO.Compression.ZipArchiveMode.Read, "Archive must be created with ZipArchiveMode.Read when reading from it");

            using (var fs = GetFileStreamFromZip(_archive, fileName))
            using (var sr = new StreamReader(fs))
            {
                return await sr.ReadToEndAsync().ConfigureAwait(false);

            }
        }

        public async Task UnpackFile(string fileNameInsideZip, string destinationFilePath)
        {
            Check.NotEmpty(fileNameInsideZip, "fileNameInsideZip");
            Check.Condition(_archive.Mode == System.IO.Compression.ZipArchiveMode.Read, "Archive must be created with ZipArchiveMode.Read when reading from it");

            using (var fs = GetFileStreamFromZip(_archive, fileNameInsideZip))
            using (var outputStream = new FileStream(destinationFilePath, FileMode.Create, FileAccess.Write))
            {
                await fs.CopyToAsync(outputStream).ConfigureAwait(false);
            }
        }

        public async Task<DocumentTaxonomy> GetTaxonomy(string fileName)
        {
            Check.NotEmpty(fileName, "fileName");
            Check.Condition(_archive.Mode == System.IO.Compression.ZipArchiveMode.Read, "Archive must be created with ZipArchiveMode.Read when reading from it");
            var taxonomyContent = await GetFileContent(fileName).ConfigureAwait(false);
            var taxonomyContract = JsonConvert.DeserializeObject<TaxonomyContracts.DocumentTaxonomy>(taxonomyContent);
            return TaxonomyContractMapper.Map(taxonomyContract);
        }

        private static Stream GetFileStreamFromZip(System.IO.Compression.ZipArchive archive, string fileName)
        {
            var normalizedPath = NormalizeZipEntryPath(fileName);

            // Backslashes become slashes on both sides and case is ignored, so "Docs\a.txt" finds
            // "docs/a.txt". If two entries match, SingleOrDefault throws
            // InvalidOperationException.
            var zipEntry = archive.Entries.SingleOrDefault(e => string.Equals(NormalizeZipEntryPath(e.FullName), normalizedPath, StringComparison.OrdinalIgnoreCase));
            if (zipEntry == null)
            {
                throw new FileNotFoundException($"File not found {fileName}", fileName);
            }

            return zipEntry.Open();
        }
        
        private static string NormalizeZipEntryPath(string filePath)
        {
            return filePath.Replace("\\", "/");
        }
        
        /// <summary>
        /// The archive is disposed first so it can finish writing in Create mode before any owned
        /// stream is closed.
        /// </summary>
        public void Dispose()
        {
            _archive.Dispose();
            if (_ownsDestinationStream)
            {
                _zippedStream.Dispose();
            }
        }
    }
}
