using System;
using Newtonsoft.Json;
using System.Linq;

namespace UiPath.DocumentProcessing.Contracts.Taxonomy
{
    /// <summary>
    /// The taxonomy (document types and their fields) that extraction results refer to.
    /// </summary>
    public class DocumentTaxonomy
    {
        /// <summary>
        /// The JSON form in which it is stored and handed between processes.
        /// </summary>
        public string Serialize() => JsonConvert.SerializeObject(this);

        public static DocumentTaxonomy Deserialize(string json) => JsonConvert.DeserializeObject<DocumentTaxonomy>(json);

        public string DataContractVersion { get; set; }
        public DocumentType[] DocumentTypes { get; set; }
        public DocumentGroup[] Groups { get; set; }
        public LanguageInfo[] SupportedLanguages { get; set; }

        /// <summary>
        /// The fields of the document type with the given id (ignoring case); empty when the taxonomy has no such type.
        /// </summary>
        public Field[] GetFields(string documentTypeId)
        {
            var documentType = DocumentTypes?.FirstOrDefault(t => string.Equals(t.DocumentTypeId, documentTypeId, StringComparison.OrdinalIgnoreCase));
            return documentType?.Fields ?? new Field[] { };
        }
    }

    public class DocumentType
    {
        public string DocumentTypeId { get; set; }
        public string Group { get; set; }
        public string Category { get; set; }
        public string Name { get; set; }
        public string OptionalUniqueIdentifier { get; set; }
        public TypeField TypeField { get; set; }
        public Field[] Fields { get; set; }
    }

    public class DocumentGroup
    {
        public string Name { get; set; }
        public string[] Categories { get; set; }
    }

    public class LanguageInfo
    {
        public string Name { get; set; }
        public string Code { get; set; }
    }

    public class TypeField
    {
        public string FieldId { get; set; }
        public string FieldName { get; set; }
    }

    public class MetadataEntry
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
