/*
 * Immutable description of one field to extract: its box, field id, field type and a tag. The
 * public constructors adapt a field template, a table header or a table cell. Each delegates to
 * the private constructor with the tag that ExtractionUtils.CreateTag builds for that source, so
 * tags follow the same formats as elsewhere.
 */
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;

namespace UiPath.TorvaVio.PositionBasedExtraction.Extraction
{
    internal class FieldInfo
    {
        public Box Box { get; private set; }
        public string Id { get; private set; }
        public FieldType Type { get; private set; }
        public string Tag { get; private set; }

        /// <summary>
        /// Setters are private and only this constructor assigns them, so a FieldInfo never changes
        /// after creation.
        /// </summary>
        private FieldInfo(Box box, string id, FieldType type, string tag) {
            Box = box;
            Id = id;
            Type = type;
            Tag = tag;
        }

        public FieldInfo(FieldTemplate fieldTemplate, FieldType type, int templatePageIndex)
            : this(
                fieldTemplate.Box,
                fieldTemplate.Field,
                type,
                ExtractionUtils.CreateTag(fieldTemplate, templatePageIndex)) {
        }

        public FieldInfo(TableHeaderTemplate headerTemplate, FieldType type, int templatePageIndex)
            : this(
                headerTemplate.Box,
                headerTemplate.FieldId,
                type,
                ExtractionUtils.CreateTag(headerTemplate, templatePageIndex)) {}

        /// <summary>
        /// Cells take the field id from the caller; the tag combines it with the page index and
        /// cell.Row.
        /// </summary>
        public FieldInfo(TableCellTemplate cell, string fieldId, FieldType type, int templatePageIndex)
            : this(cell.Box, fieldId, type, ExtractionUtils.CreateTag(cell, fieldId, templatePageIndex)) {
        }
    }
}
