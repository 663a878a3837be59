/*
 * Writes a zip archive containing the selected form templates, the taxonomy for their document
 * types, a version marker and the matching template settings. Export picks the stored templates
 * whose ids were requested and derives the distinct document type ids from them. It then writes
 * every part through one ArchiveSession opened in create mode, which is disposed when the block
 * ends. Templates are written one by one and can be cancelled between them; the taxonomy load also
 * receives the token, while the version and settings writes do not.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.PositionBasedExtraction.Storage;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;
using UiPath.TorvaVio.TaxonomyManager.Storage;
using UiPath.TorvaVio.TaxonomyManager.Storage.Local;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services.ImportExport
{
    internal class ExportService
    {
        private readonly IFormTemplatesStorage _storage;
        private readonly IFileTaxonomyProvider _taxonomyProvider;

        public ExportService(IFormTemplatesStorage storage, IFileTaxonomyProvider taxonomyProvider)
        {
            Check.NotNull(storage, nameof(storage));
            Check.NotNull(taxonomyProvider, nameof(taxonomyProvider));

            _storage = storage;
            _taxonomyProvider = taxonomyProvider;
        }

        public async Task Export(string[] formIds, string destinationZipFile, bool includeOriginalFiles,
            System.Threading.CancellationToken cancellationToken)
        {
            // Form ids are matched case-insensitively, and requested ids with no stored template
            // are skipped. An empty or unmatched array still yields an archive with the taxonomy,
            // version and settings entries but no templates.
            var templates = (await _storage.GetTemplatesAsync().ConfigureAwait(false))
                .Where(t => formIds.Contains(t.FormId, StringComparer.OrdinalIgnoreCase)).ToArray();
            // Several templates can share one document type, so ids are deduplicated
            // case-insensitively; for example, templates of types Invoice, invoice and Receipt
            // give two ids.
            var documentTypeIdsToExport = templates.Select(t => t.DocumentTypeId).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
            
            using (var archiveSession = new ArchiveSession(destinationZipFile, ZipArchiveMode.Create))
            {
                await ExportTemplates(archiveSession, templates, includeOriginalFiles, cancellationToken)
                    .ConfigureAwait(false);

                await ExportTaxonomy(archiveSession, documentTypeIdsToExport, cancellationToken).ConfigureAwait(false);

                await archiveSession.WriteTextFile(ImportExportConventions.VersionFileName,
                        ImportExportConventions.MaximumSupportedVersion)
                    .ConfigureAwait(false);

                await ExportSettings(archiveSession, documentTypeIdsToExport).ConfigureAwait(false);
            }
        }

        private async Task ExportTemplates(ArchiveSession archiveSession, IEnumerable<FormTemplate> templates,
            bool includeOriginalFiles, System.Threading.CancellationToken cancellationToken)
        {
            foreach (var template in templates)
            {
                // Cancellation is checked before each template, so a cancelled export stops
                // between templates and the taxonomy, version and settings entries are not
                // written.
                cancellationToken.ThrowIfCancellationRequested();
                await ExportTemplate(archiveSession, template, includeOriginalFiles).ConfigureAwait(false);
            }
        }

        private async Task ExportTemplate(ArchiveSession archiveSession, FormTemplate template,
            bool includeOriginalFiles)
        {
            await archiveSession.WriteTextFile(ImportExportConventions.GetSerializedTemplateFileName(template),
                    JsonConvert.SerializeObject(template))
                .ConfigureAwait(false);

            // When original files are requested, three more entries are stored next to the
            // template json: the serialized document DOM, its raw text and a copy of the original
            // document file, all placed in the same template folder.
            if (includeOriginalFiles)
            {
                await archiveSession.WriteTextFile(ImportExportConventions.GetOriginalDomFileName(template),
                        _storage.GetOriginalDocumentDom(template).Serialize())
                    .ConfigureAwait(false);

                await archiveSession.WriteTextFile(ImportExportConventions.GetOriginalRawTextFileName(template),
                        _storage.GetOriginalDocumentRawText(template))
                    .ConfigureAwait(false);

                await archiveSession
                    .CopyFileToZip(ImportExportConventions.GetOriginalDocumentFileName(template),
                        _storage.GetOriginalDocumentFileName(template)).ConfigureAwait(false);
            }
        }

        private async Task ExportTaxonomy(ArchiveSession archiveSession, string[] documentTypeIdsToExport,
            System.Threading.CancellationToken cancellationToken)
        {
            var taxonomy = await _taxonomyProvider.LoadDocumentTaxonomyAsync(cancellationToken).ConfigureAwait(false);
            await archiveSession.WriteTaxonomy(ImportExportConventions.TaxonomyFileName, taxonomy, documentTypeIdsToExport)
                .ConfigureAwait(false);
        }

        private Task ExportSettings(ArchiveSession archiveSession, string[] documentTypeIdsToExport)
        {
            // Settings are passed through Subset with the exported document type ids before being
            // serialized to the settings file.
            var subsetSettings = _storage.GetSettings().Subset(documentTypeIdsToExport);
            return archiveSession.WriteTextFile(ImportExportConventions.SettingsFileName,
                JsonConvert.SerializeObject(subsetSettings));
        }
    }
}
