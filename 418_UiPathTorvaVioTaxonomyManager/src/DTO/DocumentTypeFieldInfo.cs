/*
 * A flat row that links one field's ID and name to its document type's ID and name, category and
 * group.
 */
namespace UiPath.TorvaVio.TaxonomyManager.DTO
{
    class DocumentTypeFieldInfo
    {
        public string FieldId { get; set; }
        public string FieldName { get; set; }
        public string DocumentTypeId { get; set; }
        public string DocumentTypeName { get; set; }
        public string DocumentCategory { get; set; }
        public string DocumentGroup { get; set; }

    }
}
