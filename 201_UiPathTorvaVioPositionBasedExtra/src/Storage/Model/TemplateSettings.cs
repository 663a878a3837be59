/*
 * Holds the settings for each document type and returns a new instance on every change instead of
 * editing in place. Document type ids are compared case-insensitively, both when filtering with
 * Subset and when the With methods look up the entry to change. A change to an unknown id adds a
 * new entry built from DocTypeSettings.Empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.Storage.Model
{
    internal class TemplateSettings
    {
        public TemplateSettings(DocTypeSettings[] docTypeSettings)
        {
            // Null input becomes an empty array, so DocTypeSettings is never null.
            DocTypeSettings = docTypeSettings ?? Array.Empty<DocTypeSettings>();
        }

        public DocTypeSettings[] DocTypeSettings { get; }

        public TemplateSettings Subset(IEnumerable<string> documentTypeIds)
        {
            Check.NotNull(documentTypeIds, nameof(documentTypeIds));

            return new TemplateSettings(
                DocTypeSettings
                .Where(d => documentTypeIds.Contains(d.DocumentTypeId, StringComparer.OrdinalIgnoreCase))
                .ToArray());
        }

        public static TemplateSettings Empty => new TemplateSettings(Array.Empty<DocTypeSettings>());

        public TemplateSettings WithSignatureFields(string documentTypeId, SignatureField[] signatureFields) =>
            ChangeDocTypeSetting(documentTypeId, d => d.WithSignatureFields(signatureFields));

        public TemplateSettings WithHandwritingFields(string documentTypeId, HandwritingField[] handwritingFields) =>
            ChangeDocTypeSetting(documentTypeId, d => d.WithHandwritingFields(handwritingFields));

        public TemplateSettings WithBooleanSynonyms(string documentTypeId, bool valueToDefineSynonymsFor, string[] synonyms) =>
            ChangeDocTypeSetting(documentTypeId, d => d.WithBooleanSynonyms(valueToDefineSynonymsFor, synonyms));

        private TemplateSettings ChangeDocTypeSetting(string documentTypeId, Func<DocTypeSettings,DocTypeSettings> replaceItem)
        {
            // Works on a copy, so this instance's array is left as it was.
            var newSettings = DocTypeSettings.ToArray();
            var existingItem = DocTypeSettings.FirstOrDefault(d =>
                string.Equals(d.DocumentTypeId, documentTypeId, StringComparison.OrdinalIgnoreCase));
            DocTypeSettings newSettingsItem;
            if (existingItem != null)
            {
                newSettingsItem = replaceItem(existingItem);
                // Replaces the entry at the position of the first case-insensitive match, keeping
                // the entry order.
                newSettings[Array.IndexOf(DocTypeSettings, existingItem)] = newSettingsItem;
            }
            else
            {
                // Fully qualified because inside this class DocTypeSettings names the array
                // property, not the type; the new entry goes after all existing ones.
                newSettingsItem = replaceItem(global::UiPath.TorvaVio.PositionBasedExtraction.Storage.Model.DocTypeSettings.Empty(documentTypeId));
                newSettings = DocTypeSettings.Union(new []{newSettingsItem}).ToArray();
            }

            return new TemplateSettings(newSettings);
        }
    }
}
