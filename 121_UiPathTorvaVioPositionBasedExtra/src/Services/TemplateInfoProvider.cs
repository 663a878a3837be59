/*
 * Builds a summary for each document type in the taxonomy, joining the type with its stored
 * templates and its per-type settings for signature fields, handwriting fields and yes/no
 * synonyms. Templates whose document type is not in the taxonomy do not appear in the result.
 * Types without templates still appear, with an empty template list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.PositionBasedExtraction.Storage;
using UiPath.TorvaVio.TaxonomyManager.Storage.Local;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services
{
    internal class TemplateInfoProvider
    {
        private readonly IFormTemplatesStorage _storage;
        private readonly IFileTaxonomyProvider _taxonomyProvider;

        public TemplateInfoProvider(IFormTemplatesStorage storage, IFileTaxonomyProvider taxonomyProvider)
        {
            Check.NotNull(storage, nameof(storage));
            Check.NotNull(taxonomyProvider, nameof(taxonomyProvider));

            _storage = storage;
            _taxonomyProvider = taxonomyProvider;
        }

        public async Task<IReadOnlyCollection<DocumentTypeInfo>> GetTemplates()
        {
            // This method has no cancellation token of its own, so the taxonomy load runs with
            // CancellationToken.None.
            var taxonomy = await _taxonomyProvider.LoadDocumentTaxonomyAsync(CancellationToken.None).ConfigureAwait(false);
            var availableTemplates = await _storage.GetTemplatesAsync().ConfigureAwait(false);
            var fieldSettings = _storage.GetSettings().DocTypeSettings;

            return taxonomy.DocumentTypes
                .Select(type =>
                {
                    // Templates are matched to the type by case-insensitive document type id. Each
                    // one reports the absolute directory of the path that storage gives for its
                    // original document file.
                    var formTemplates = availableTemplates
                        .Where(template => string.Equals(template.DocumentTypeId, type.DocumentTypeId,
                            StringComparison.OrdinalIgnoreCase))
                        .Select(t => new TemplateInfo(t.FormId, t.FormName, _storage.HasOriginalFilesPresent(t),
                            Path.GetFullPath(Path.GetDirectoryName(_storage.GetOriginalDocumentFileName(t))), string.Empty))
                        .ToArray();
                    // SingleOrDefault returns null when no setting matches and throws if two
                    // settings match the same id case-insensitively.
                    var currentFieldSetting = fieldSettings.SingleOrDefault(d =>
                        string.Equals(d.DocumentTypeId, type.DocumentTypeId, StringComparison.OrdinalIgnoreCase));
                    // A missing settings entry or a null field list becomes an empty array. For
                    // the synonyms, only a missing settings entry is replaced, and a present
                    // entry's lists are passed on as they are.
                    var signature = currentFieldSetting?.SignatureFields != null
                        ? currentFieldSetting.SignatureFields.Select(f => f.FieldId).ToArray()
                        : Array.Empty<string>();
                    var handwriting = currentFieldSetting?.HandwritingFields != null
                        ? currentFieldSetting.HandwritingFields.Select(f => f.FieldId).ToArray()
                        : Array.Empty<string>();
                    var yesSynonyms = currentFieldSetting != null ? currentFieldSetting.BooleanSynonymsForYes : Array.Empty<string>();
                    var noSynonyms = currentFieldSetting != null ? currentFieldSetting.BooleanSynonymsForNo : Array.Empty<string>();

                    return new DocumentTypeInfo(type.DocumentTypeId, type.Name, formTemplates, signature, handwriting,
                        yesSynonyms, noSynonyms, type.Fields, string.Empty);
                }).ToArray();
        }
    }
}
