/*
 * Holds the settings of one document type for the template manager: its id and name, its
 * templates, the field ids marked for signature or handwriting, the words accepted as boolean yes
 * and no, its taxonomy fields and a warning text. Every value is set once in the constructor and
 * exposed through a read-only property.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services
{
    internal class DocumentTypeInfo
    {
        public string DocumentTypeName { get; }
        public string DocumentTypeId { get; }
        public IReadOnlyList<TemplateInfo> Templates { get; }
        public string[] SignatureFieldsIds { get; }
        public string[] HandwritingFieldsIds { get; }
        public string[] SynonymsForBooleanYes { get; }
        public string[] SynonymsForBooleanNo { get; }
        public ImmutableArray<Field> TaxonomyFields { get; }
        public string WarningText { get; }

        /// <summary>
        /// Id and name must be non-empty, and the template list and the four arrays must be
        /// non-null. WarningText and taxonomyFields are stored without any check. The arrays are
        /// kept as the same references that were passed in, so a caller that edits one afterwards
        /// changes what this object returns.
        /// </summary>
        public DocumentTypeInfo(string documentTypeId, string documentTypeName, IReadOnlyList<TemplateInfo> templates, string[] signatureFieldsIds, string[] handwritingFieldsIds, string[] synonymsForBooleanYes, string[] synonymsForBooleanNo, ImmutableArray<Field> taxonomyFields, string warningText)
        {
            Check.NotEmpty(documentTypeId, nameof(documentTypeId));
            Check.NotEmpty(documentTypeName, nameof(documentTypeName));
            Check.NotNull(templates, nameof(templates));
            Check.NotNull(signatureFieldsIds, nameof(signatureFieldsIds));
            Check.NotNull(handwritingFieldsIds, nameof(handwritingFieldsIds));
            Check.NotNull(synonymsForBooleanYes, nameof(synonymsForBooleanYes));
            Check.NotNull(synonymsForBooleanNo, nameof(synonymsForBooleanNo));

            DocumentTypeName = documentTypeName;
            DocumentTypeId = documentTypeId;
            Templates = templates;
            SignatureFieldsIds = signatureFieldsIds;
            HandwritingFieldsIds = handwritingFieldsIds;
            SynonymsForBooleanYes = synonymsForBooleanYes;
            SynonymsForBooleanNo = synonymsForBooleanNo;
            WarningText = warningText;
            TaxonomyFields = taxonomyFields;
        }
    }
}
