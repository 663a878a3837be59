/*
 * Answers per-document-type questions about fields from template settings read once at
 * construction: whether a field is a signature or handwriting field, and which words mean yes or
 * no for boolean fields. Each query looks up the document type's settings case-insensitively.
 * Missing settings give false for the field checks and lists holding only the checkbox glyph for
 * the synonyms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;

namespace UiPath.TorvaVio.PositionBasedExtraction.Storage
{
    internal class FieldTemplateMetadataProvider : IFieldTemplateMetadataProvider
    {
        private static readonly string s_checkBoxChecked = "☒";
        private static readonly string s_checkBoxUnChecked = "☐";

        private readonly TemplateSettings _settings;

        public FieldTemplateMetadataProvider(IFormTemplatesStorage storage)
        {
            _settings = storage.GetSettings();
        }

        public bool IsSignatureField(string documentTypeId, string fieldId)
        {
            var fieldSetting = GetFieldSetting(documentTypeId);
            if (fieldSetting?.SignatureFields != null)
            {
                return fieldSetting.SignatureFields.Select(f => f.FieldId).Contains(fieldId, StringComparer.OrdinalIgnoreCase);
            }

            return false;
        }

        public bool IsHandwritingField(string documentTypeId, string fieldId)
        {
            var fieldSetting = GetFieldSetting(documentTypeId);
            if (fieldSetting?.HandwritingFields != null)
            {
                return fieldSetting.HandwritingFields.Select(f => f.FieldId).Contains(fieldId, StringComparer.OrdinalIgnoreCase);
            }

            return false;
        }

        public (string[] YesSynonyms, string[] NoSynonyms) GetSynonymsForBooleanFields(string documentTypeId)
        {
            var fieldSetting = GetFieldSetting(documentTypeId);
            var yes = fieldSetting?.BooleanSynonymsForYes != null ? fieldSetting.BooleanSynonymsForYes.ToList() : new List<string>();
            var no = fieldSetting?.BooleanSynonymsForNo != null ? fieldSetting.BooleanSynonymsForNo.ToList() : new List<string>();
            // The checkbox glyphs are added every time, so each list has at least one entry.
            // List.Remove drops only the first empty entry: yes synonyms ["Y", ""] become ["Y",
            // "", "☒"] and then ["Y", "☒"].
            yes.Add(s_checkBoxChecked);
            no.Add(s_checkBoxUnChecked);
            if (yes.Contains(string.Empty)) yes.Remove(string.Empty);
            if (no.Contains(string.Empty)) no.Remove(string.Empty);
            return (yes.ToArray(), no.ToArray());
        }

        private DocTypeSettings GetFieldSetting(string documentTypeId)
        {
            // SingleOrDefault returns null for an unknown type and throws if two settings share an
            // id that differs only in case.
            return _settings.DocTypeSettings.SingleOrDefault(d => string.Equals(d.DocumentTypeId, documentTypeId, StringComparison.OrdinalIgnoreCase));
        }
    }
}
